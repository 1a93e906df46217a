/*
 * Pairs a managed Type with its VisualInfo. The type is fixed at construction, while the visual
 * info can be replaced but never set to null.
 */
using System;
using QuabeTro.ComponentModel;

namespace QuabeTro.Design
{
	/// <summary>
	/// Represents type information about a specific managed type.
	/// </summary>
	public class TypeInfo
	{
		public TypeInfo(Type type, VisualInfo visualInfo)
		{
			ValidationHelper.ValidateNotNullArgument(type, "type");
			ValidationHelper.ValidateNotNullArgument(visualInfo, "visualInfo");
			_type = type;
			_visualInfo = visualInfo;
		}

		Type _type;
		public Type Type
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Returns the display name, not the type name.
		/// </summary>
		public override string ToString()
		{
			return this.VisualInfo.Name;
		}

		VisualInfo _visualInfo;
		public virtual VisualInfo VisualInfo
		{
			get
			{
				return _visualInfo;
			}
			set
			{
				ValidationHelper.ValidateNotNullArgument(value, "value");
				_visualInfo = value;
			}
		}
	}
}

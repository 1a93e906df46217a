using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Names the type info class that describes the marked class; the name is assembly-qualified
	/// because it is resolved from another assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class TypeInfoAttribute : Attribute
	{
		private string _typeInfoTypeName;

		public TypeInfoAttribute(Type typeInfoType)
		{
			if (typeInfoType == null)
			{
				throw new ArgumentNullException("typeInfoType");
			}
			_typeInfoTypeName = typeInfoType.AssemblyQualifiedName;
		}

		public string TypeInfoTypeName
		{
			get { return _typeInfoTypeName; }
		}
	}
}

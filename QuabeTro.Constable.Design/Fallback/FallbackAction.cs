/*
 * An Action that also carries the name of another type and a case-insensitive table of property
 * values, and presents them to type descriptor consumers such as a property grid. Its type
 * descriptor and property owner are built in the constructor and rebuilt after deserialization,
 * since neither is serialized. Every ICustomTypeDescriptor and IFallbackPropertyOwner member
 * forwards to one of them, and BeginInit and EndInit switch the owner's read-only flag.
 */
namespace QuabeTro.Constable.Design.Fallback
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Resources;
	using System.Runtime.Serialization;

	using QuabeTro.ComponentModel;
	using QuabeTro.Constable.Design.TypeInfos;
	using QuabeTro.Constable.Model;

	using Action = QuabeTro.Constable.Model.Action;

	/// <summary>
	/// FallbackAction
	/// </summary>
	[ Serializable ]
	[ TypeInfo(typeof(FallbackActionTypeInfo)) ]
	public sealed class FallbackAction : Action, ICustomTypeDescriptor, IFallbackPropertyOwner, IDeserializationCallback, ISupportInitialize
	{
		#region Fields
		/// <summary>
		/// Not serialized; OnDeserialization rebuilds it around this instance.
		/// </summary>
		[ NonSerialized ]
		private FallbackTypeDescriptor _fallbackTypeDescriptor;
		[ NonSerialized ]
		private FallbackPropertyOwner _fallbackPropertyOwner;
		/// <summary>
		/// Serialized together with the table, so both are available to rebuild the helpers.
		/// </summary>
		private string _originalTypeName;
		private Hashtable _fallbackProperties;
		#endregion

		#region Constructors and Destructor
		/// <summary>
		/// Initializes a new instance of the FallbackAction class.
		/// </summary>
		public FallbackAction(string id) : this("", new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer()), id)
		{
			// The short form uses an empty type name and a table whose keys ignore case, then
			// records "(unknown)" under the original-type key; Add cannot collide here because the
			// table is new.
			FallbackProperties.Add(Names.Properties.OriginalType, "(unknown)");
		}
		/// <summary>
		/// Initializes a new instance of the FallbackAction class.
		/// </summary>
		public FallbackAction(string originalTypeName, Hashtable fallbackProperties, string id) : base(id)
		{
			// These checks run only after the base constructor has already taken the id.
			ValidationHelper.ValidateNotNullArgument(originalTypeName, "originalTypeName");
			ValidationHelper.ValidateNotNullArgument(fallbackProperties, "fallbackProperties");

			_originalTypeName = originalTypeName;
			_fallbackProperties = fallbackProperties;

			// The descriptor wraps this instance, and the owner receives the same table reference
			// and type name.
			_fallbackTypeDescriptor = new FallbackTypeDescriptor(this);
			_fallbackPropertyOwner = new FallbackPropertyOwner(_fallbackProperties, _originalTypeName);
		}
		#endregion

		/// <summary>
		/// Returns the stored table itself, so internal callers can add or change entries.
		/// </summary>
		internal Hashtable FallbackProperties
		{
			get
			{
				return _fallbackProperties;
			}
		}

		#region IDeserializationCallback Methods
		/// <summary>
		/// Serialization leaves the two non-serialized helpers null; they are rebuilt here from the
		/// deserialized name and table, because every explicit member dereferences them.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(Object sender)
		{
			_fallbackTypeDescriptor = new FallbackTypeDescriptor(this);
			_fallbackPropertyOwner = new FallbackPropertyOwner(_fallbackProperties, _originalTypeName);
		}
		#endregion

		#region ISupportInitialize Methods
		/// <summary>
		/// Between BeginInit and EndInit the owner is marked writable; EndInit marks it read-only
		/// again.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
			_fallbackPropertyOwner.IsReadOnly = false;
		}

		void ISupportInitialize.EndInit()
		{
			_fallbackPropertyOwner.IsReadOnly = true;
		}
		#endregion

		#region IFallbackPropertyOwner Methods
		/// <summary>
		/// Each member here passes straight through to the property owner.
		/// </summary>
		void IFallbackPropertyOwner.SetPropertyValue(string propertyName, object propertyValue)
		{
			_fallbackPropertyOwner.SetPropertyValue(propertyName, propertyValue);
		}

		object IFallbackPropertyOwner.GetPropertyValue(string propertyName)
		{
			return _fallbackPropertyOwner.GetPropertyValue(propertyName);
		}

		bool IFallbackPropertyOwner.IsPropertyReadOnly(string propertyName)
		{
			return _fallbackPropertyOwner.IsPropertyReadOnly(propertyName);
		}

		string[] IFallbackPropertyOwner.GetPropertyNames()
		{
			return _fallbackPropertyOwner.GetPropertyNames();
		}

		string IFallbackPropertyOwner.OriginalTypeName
		{
			get
			{
				return _fallbackPropertyOwner.OriginalTypeName;
			}
		}
		#endregion

		#region ICustomTypeDescriptor Methods
		/// <summary>
		/// These explicit implementations are reached only through the interface, for example by
		/// TypeDescriptor, and each one forwards to the fallback descriptor.
		/// </summary>
		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return _fallbackTypeDescriptor.GetConverter();
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return _fallbackTypeDescriptor.GetEvents(attributes);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return _fallbackTypeDescriptor.GetEvents();
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return _fallbackTypeDescriptor.GetComponentName();
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return _fallbackTypeDescriptor.GetPropertyOwner(pd);
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return _fallbackTypeDescriptor.GetAttributes();
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return _fallbackTypeDescriptor.GetProperties(attributes);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return _fallbackTypeDescriptor.GetProperties();
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return _fallbackTypeDescriptor.GetEditor(editorBaseType);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return _fallbackTypeDescriptor.GetDefaultProperty();
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return _fallbackTypeDescriptor.GetDefaultEvent();
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return _fallbackTypeDescriptor.GetClassName();
		}
		#endregion
	}
}

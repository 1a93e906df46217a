/*
 * An ActionRule that also carries the name of another type and a case-insensitive table of
 * property values, and presents them to type descriptor consumers such as a property grid. The
 * rule's action, role, states and flags go to the base class. The type descriptor and property
 * owner are built in the constructor and rebuilt after deserialization, because neither is
 * serialized, and all interface members forward to them.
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
	/// FallbackActionRule
	/// </summary>
	[ Serializable ]
	[ TypeInfo(typeof(FallbackActionRuleTypeInfo)) ]
	public sealed class FallbackActionRule : ActionRule, ICustomTypeDescriptor, IFallbackPropertyOwner, IDeserializationCallback, ISupportInitialize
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
		/// Serialized together with the table, so both survive to rebuild the helpers.
		/// </summary>
		private string _originalTypeName;
		private Hashtable _fallbackProperties;
		#endregion

		#region Constructors and Destructor
		/// <summary>
		/// Initializes a new instance of the FallbackActionRule class.
		/// </summary>
		public FallbackActionRule(Action action, Role role, State state, State targetState) : this("", new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer()), action, role, state, targetState, true, true)
		{
			// The short form passes the action, role and states through, sets visible and enabled
			// to true, and uses an empty type name and a new table whose keys ignore case. It then
			// records "(unknown)" under the original-type key, which cannot collide in the fresh
			// table.
			FallbackProperties.Add(Names.Properties.OriginalType, "(unknown)");
		}

		/// <summary>
		/// Initializes a new instance of the FallbackActionRule class.
		/// </summary>
		public FallbackActionRule(string originalTypeName, Hashtable fallbackProperties, Action action, Role role, State state, State targetState, bool isVisible, bool isEnabled) : base(action, role, state, targetState, isVisible, isEnabled)
		{
			// These checks run only after the base constructor has already received the rule's
			// parts.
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
		/// Returns the stored table itself rather than a copy.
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
		/// After deserialization both non-serialized helpers are null; rebuilding them here is
		/// needed because every explicit member below dereferences one of them.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(Object sender)
		{
			_fallbackTypeDescriptor = new FallbackTypeDescriptor(this);
			_fallbackPropertyOwner = new FallbackPropertyOwner(_fallbackProperties, _originalTypeName);
		}
		#endregion

		#region ISupportInitialize Methods
		/// <summary>
		/// BeginInit marks the owner writable, and EndInit marks it read-only again.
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
		/// Each member here passes straight through to the property owner, including
		/// OriginalTypeName.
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
		/// These explicit implementations are reached only through ICustomTypeDescriptor, for
		/// example by TypeDescriptor, and each one forwards to the fallback descriptor.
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

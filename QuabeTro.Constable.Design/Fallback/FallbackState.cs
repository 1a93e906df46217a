/*
 * Represents a State by its id, handed to the base class, together with a table of named values
 * and an original type name. Inspection through ICustomTypeDescriptor is delegated to a
 * FallbackTypeDescriptor, which returns the reflected members followed by a string
 * FallbackPropertyDescriptor for each table key they lack. Value reads, writes and the read-only
 * query pass to a FallbackPropertyOwner built on the same Hashtable instance. Since neither helper
 * is serialized, OnDeserialization rebuilds both, and descriptor writes only go through after
 * BeginInit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Fallback
{
	[Serializable]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [TypeInfo(typeof(FallbackStateTypeInfo))]
    public sealed class FallbackState : State, ICustomTypeDescriptor, IFallbackPropertyOwner, IDeserializationCallback, ISupportInitialize
	{
        [NonSerialized]
        private FallbackTypeDescriptor _fallbackTypeDescriptor;
        /// <summary>
        /// The rebuilt helper starts read-only again, whatever the flag was before serialization.
        /// </summary>
        [NonSerialized]
        private FallbackPropertyOwner _fallbackPropertyOwner;

        private string _originalTypeName;
        /// <summary>
        /// Shared by reference with the helper, so every value set through it is stored here and
        /// serialized.
        /// </summary>
        private Hashtable _fallbackProperties;

        /// <summary>
        /// Gives an empty type name and a case-ignoring key table, so OriginalType and ORIGINALTYPE
        /// refer to one entry.
        /// </summary>
        public FallbackState(string id) : this("", new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer()), id)
        {
            // Added once the helpers exist; because they hold this table, the entry is visible
            // through them and a new state starts with it alone.
            FallbackProperties.Add(Names.Properties.OriginalType, "(unknown)");
        }

        public FallbackState(string originalTypeName, Hashtable fallbackProperties, string id) : base(id)
        {
            ValidationHelper.ValidateNotNullArgument(originalTypeName, "originalTypeName");
            ValidationHelper.ValidateNotNullArgument(fallbackProperties, "fallbackProperties");
            _originalTypeName = originalTypeName;
            _fallbackProperties = fallbackProperties;
            // Handing over this object makes it the only component the fallback descriptors
            // accept; others read as null and throw on write.
            _fallbackTypeDescriptor = new FallbackTypeDescriptor(this);
            _fallbackPropertyOwner = new FallbackPropertyOwner(_fallbackProperties, _originalTypeName);
        }

        internal Hashtable FallbackProperties
        {
            get { return _fallbackProperties; }
        }

        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            // The skipped fields are rebuilt from the restored table and type name.
            _fallbackTypeDescriptor = new FallbackTypeDescriptor(this);
            _fallbackPropertyOwner = new FallbackPropertyOwner(_fallbackProperties, _originalTypeName);
        }

        void ISupportInitialize.BeginInit()
        {
            // Makes every key writable through the descriptors until EndInit.
            _fallbackPropertyOwner.IsReadOnly = false;
        }

        void ISupportInitialize.EndInit()
        {
            // The flag is boolean, so one EndInit undoes any number of BeginInit calls.
            _fallbackPropertyOwner.IsReadOnly = true;
        }

        void IFallbackPropertyOwner.SetPropertyValue(string propertyName, object propertyValue)
        {
            // Updates existing keys only; the read-only rule is enforced in the descriptor, not by
            // this call.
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
            get { return _fallbackPropertyOwner.OriginalTypeName; }
        }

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
            // The reflected members, then one fallback descriptor per table key that none of them
            // matches, ignoring case.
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
	}
}

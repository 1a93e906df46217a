/*
 * Supplies the ICustomTypeDescriptor answers for any IFallbackPropertyOwner: no events,
 * attributes, converter, editor or defaults. Its property list merges the owner's reflected
 * properties with one FallbackPropertyDescriptor per table name.
 */
using System;
using System.ComponentModel;

namespace QuabeTro.Constable.Design.Fallback
{
	public class FallbackTypeDescriptor : ICustomTypeDescriptor
	{
        private IFallbackPropertyOwner _owner;
        /// <summary>
        /// Shared, empty collections returned for every owner and every call.
        /// </summary>
        internal static readonly EventDescriptorCollection EmptyEvents = new EventDescriptorCollection(null);
        internal static readonly AttributeCollection EmptyAttributes = new AttributeCollection(null);

		public FallbackTypeDescriptor(IFallbackPropertyOwner owner)
		{
            ValidationHelper.ValidateNotNullArgument(owner, "owner");
            _owner = owner;
		}

		public virtual TypeConverter GetConverter()
		{
            return null;
		}

		public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return EmptyEvents;
		}

		public EventDescriptorCollection GetEvents()
		{
			return EmptyEvents;
		}

		public virtual string GetComponentName()
		{
			return "";
		}

		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			// Ignores the descriptor passed in, because every property, reflected or fallback, is
			// bound to the owner itself.
			return _owner;
		}

		public virtual AttributeCollection GetAttributes()
		{
			return EmptyAttributes;
		}

		public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
            // Passing true skips the owner's own ICustomTypeDescriptor, which forwards back to
            // this method; without it the lookup would recurse.
            var props = TypeDescriptor.GetProperties(_owner, attributes, true /* noCustomTypeDesc */);
            string[] propertyNames = _owner.GetPropertyNames();
            if (propertyNames == null || propertyNames.Length == 0)
            {
                // With no table names, the reflected collection is returned as it is.
                return props;
            }
            var descriptorCollection = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in props)
            {
                descriptorCollection.Add(pd);
            }
            foreach (string name in propertyNames)
            {
                // Names a reflected property already covers, ignoring case, are skipped: if the
                // table holds Name and Color and the owner has a Name property, only Color gets a
                // fallback descriptor.
                if (props.Find(name, true /* ignorecase */ ) == null)
                {
                    descriptorCollection.Add(new FallbackPropertyDescriptor(_owner, name, _owner.OriginalTypeName));
                }
            }
            return descriptorCollection;
		}

		public PropertyDescriptorCollection GetProperties()
		{
            // Null means no attribute filtering; the call is virtual, so an override of the
            // filtered overload also changes this one.
            return GetProperties(null);
		}

		public virtual object GetEditor(Type editorBaseType)
		{
			return null;
		}

		public virtual PropertyDescriptor GetDefaultProperty()
		{
			return null;
		}

		public virtual EventDescriptor GetDefaultEvent()
		{
			return null;
		}

		public virtual string GetClassName()
		{
            // The owner's runtime type name, for example that of FallbackState.
            return _owner.GetType().FullName;
		}
	}
}

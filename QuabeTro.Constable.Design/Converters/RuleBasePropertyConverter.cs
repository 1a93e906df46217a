/*
 * Base for property-grid converters that turn a typed name into a model object; the subclass picks
 * which named object of the rule is being edited, and the name is looked up in the collection that
 * owns that object.
 */
using System;
using System.Globalization;
using System.ComponentModel;

using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Converters
{
	public abstract class RuleBasePropertyConverter : TypeConverter
	{
		public abstract NamedObjectBase GetNamedObject(RuleBase rule);

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom (context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (context == null || value == null || value.GetType() != typeof(string))
				return base.ConvertFrom(context, culture, value);

			// The grid instance must be a RuleBase, otherwise this cast throws.
			RuleBase rule = (RuleBase)context.Instance;

			NamedObjectBase existingObject = GetNamedObject (rule);

			string name = (string)value;

			NamedObjectCollectionBase collection = DesignHelper.GetInternalOwner(existingObject) as NamedObjectCollectionBase;

			// With no owning collection, or with no item of that id, the current object is
			// returned, so an unrecognised name leaves the property unchanged.
			if (collection == null)
				return existingObject;

			NamedObjectBase obj = collection.LookupItemById (name, false);

			if (obj != null)
				return obj;

			return existingObject;
		}
	}
}

/*
 * Turns a typed state name into a State when the grid instance is an
 * AuthorizationContextPropertyGridAdapter, by looking the name up among its policy's States. An
 * unknown name yields the policy's current state, so the property stays unchanged; for other
 * instances the string is returned as it is.
 */
using System;
using System.Globalization;
using System.ComponentModel;

using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Converters
{
	public class CurrentStatePropertyConverter : TypeConverter
	{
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

			AuthorizationContextPropertyGridAdapter adapter = context.Instance as AuthorizationContextPropertyGridAdapter;

			if (adapter == null)
				return value;

			string name = (string)value;

			State state = (State)adapter.Policy.States.LookupItemById (name, false);

			if (state == null)
				return adapter.Policy.CurrentState;
			else
				return state;
		}
	}
}

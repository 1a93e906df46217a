/*
 * Shows the roles of an AuthorizationContextPropertyGridAdapter as one comma-separated string; the
 * value argument is ignored and the roles are read from the adapter.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace QuabeTro.Constable.Design.Converters
{
	public class RolesPropertyConverter : TypeConverter
	{
		private const string Separator = ", ";

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (typeof(string).Equals (destinationType))
				return true;

			return base.CanConvertTo (context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (typeof(string).Equals (destinationType))
			{
				AuthorizationContextPropertyGridAdapter adapter = context == null ? null : context.Instance as AuthorizationContextPropertyGridAdapter;

				if (adapter == null)
					return "";
				
				System.Text.StringBuilder sb = new System.Text.StringBuilder ();

				foreach (string role in adapter.Roles)
					sb.Append (role + Separator);

				// Drops the trailing separator: roles A and B build "A, B, " and end as "A, B";
				// with no roles nothing is removed and the result is empty.
				if (adapter.Roles.Count > 0)
					sb.Remove (sb.Length - Separator.Length, Separator.Length);

				return sb.ToString();
			}
			
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

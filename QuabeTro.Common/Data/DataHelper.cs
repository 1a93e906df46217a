using System;

namespace QuabeTro.Data
{
	/// <summary>
	/// Conversions between database values and plain values.
	/// </summary>
	public sealed class DataHelper
	{
		private DataHelper()
		{
		}

		/// <summary>
		/// Null, DBNull and the empty string become null; anything else its string form.
		/// </summary>
		public static string StringFromDB(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return null;
			}
			string text = value.ToString();
			return (text.Length == 0) ? null : text;
		}
	}
}

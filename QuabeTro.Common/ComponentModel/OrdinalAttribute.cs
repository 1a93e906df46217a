using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Gives a class its place in an ordered list, such as the designer's tabs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class OrdinalAttribute : Attribute
	{
		private int _ordinal;

		public OrdinalAttribute(int ordinal)
		{
			_ordinal = ordinal;
		}

		public int Ordinal
		{
			get { return _ordinal; }
		}
	}
}

using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Marks a property that an instance tree shows as a child node, ordered by Ordinal.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ExpandablePropertyAttribute : Attribute
	{
		private bool _isExpandable;
		private int _ordinal;

		public ExpandablePropertyAttribute(bool isExpandable, int ordinal)
		{
			_isExpandable = isExpandable;
			_ordinal = ordinal;
		}

		public bool IsExpandable
		{
			get { return _isExpandable; }
		}

		public int Ordinal
		{
			get { return _ordinal; }
		}
	}
}

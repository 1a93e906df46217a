using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// A property of the sender changed from OldValue to NewValue; enough to undo and redo it.
	/// </summary>
	[Serializable]
	public class PropertyChangeEventArgs : ChangeEventArgs
	{
		private string _propertyName;
		private object _oldValue;
		private object _newValue;

		public PropertyChangeEventArgs(string propertyName, object oldValue, object newValue)
		{
			_propertyName = propertyName;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		public string PropertyName
		{
			get { return _propertyName; }
		}

		public object OldValue
		{
			get { return _oldValue; }
		}

		public object NewValue
		{
			get { return _newValue; }
		}
	}
}

using System;
using System.Collections;
using System.ComponentModel;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Records every change its RootInstance raises as an undo unit and reverses or repeats it:
	/// a property change by setting the old or new value, a collection change by removing or
	/// re-inserting the item at its index. Without a root it records nothing.
	/// </summary>
	public class UndoEngine
	{
		private IChangeEventSource _rootInstance;
		private ArrayList _undoItems = new ArrayList();
		private ArrayList _redoItems = new ArrayList();
		private string _nextChangeLabel;
		private bool _isApplying;
		/// <summary>
		/// The unit that collects changes while groups are open; null when none is.
		/// </summary>
		private UndoUnit _groupUnit;
		private int _groupDepth;

		public event EventHandler UndoComplete;
		public event EventHandler RedoComplete;

		public UndoEngine()
		{
		}

		public IChangeEventSource RootInstance
		{
			get { return _rootInstance; }
			set
			{
				if (_rootInstance != null)
				{
					_rootInstance.InstanceChanged -= new ChangeEventHandler(this.HandleInstanceChanged);
				}
				_rootInstance = value;
				if (_rootInstance != null)
				{
					_rootInstance.InstanceChanged += new ChangeEventHandler(this.HandleInstanceChanged);
				}
			}
		}

		/// <summary>
		/// Labels the next recorded unit, then is reset.
		/// </summary>
		public string NextChangeLabel
		{
			get { return _nextChangeLabel; }
			set { _nextChangeLabel = value; }
		}

		public ICollection UndoItems
		{
			get { return _undoItems; }
		}

		public bool CanUndo
		{
			get { return _undoItems.Count > 0; }
		}

		public bool CanRedo
		{
			get { return _redoItems.Count > 0; }
		}

		public string UndoLabel
		{
			get { return this.CanUndo ? ((UndoUnit)_undoItems[_undoItems.Count - 1]).Label : string.Empty; }
		}

		public string RedoLabel
		{
			get { return this.CanRedo ? ((UndoUnit)_redoItems[_redoItems.Count - 1]).Label : string.Empty; }
		}

		public void Clear()
		{
			_undoItems.Clear();
			_redoItems.Clear();
		}

		public void Undo()
		{
			if (MoveTop(_undoItems, _redoItems, true))
			{
				OnComplete(UndoComplete);
			}
		}

		public void Redo()
		{
			if (MoveTop(_redoItems, _undoItems, false))
			{
				OnComplete(RedoComplete);
			}
		}

		/// <summary>
		/// Merges every change until Commit into one unit with the given label; a group disposed
		/// without Commit is rolled back. Groups nest into the outermost one.
		/// </summary>
		public UndoGroup BeginUndoGroup(string label)
		{
			if (_groupDepth == 0)
			{
				_groupUnit = new UndoUnit(label);
			}
			_groupDepth++;
			return new UndoGroup(this, _groupUnit.Changes.Count);
		}

		private bool MoveTop(ArrayList from, ArrayList to, bool undo)
		{
			if (from.Count == 0)
			{
				return false;
			}
			UndoUnit unit = (UndoUnit)from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			Apply(unit.Changes, 0, undo);
			to.Add(unit);
			return true;
		}

		/// <summary>
		/// Undoes the changes from start on, last first, or redoes them in order, without
		/// recording what that raises.
		/// </summary>
		private void Apply(ArrayList changes, int start, bool undo)
		{
			_isApplying = true;
			try
			{
				for (int i = start; i < changes.Count; i++)
				{
					((ChangeRecord)changes[undo ? changes.Count - 1 - i + start : i]).Apply(undo);
				}
			}
			finally
			{
				_isApplying = false;
			}
		}

		private void OnComplete(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void HandleInstanceChanged(object sender, ChangeEventArgs e)
		{
			if (_isApplying || !(e is PropertyChangeEventArgs || e is CollectionChangeEventArgs))
			{
				return;
			}
			ChangeRecord record = new ChangeRecord(sender, e);
			if (_groupUnit != null)
			{
				_groupUnit.Changes.Add(record);
				return;
			}
			UndoUnit unit = new UndoUnit(_nextChangeLabel);
			unit.Changes.Add(record);
			Push(unit);
		}

		private void Push(UndoUnit unit)
		{
			_nextChangeLabel = null;
			_undoItems.Add(unit);
			_redoItems.Clear();
		}

		private void EndGroup(int start, bool committed)
		{
			if (!committed)
			{
				Apply(_groupUnit.Changes, start, true);
				_groupUnit.Changes.RemoveRange(start, _groupUnit.Changes.Count - start);
			}
			_groupDepth--;
			if (_groupDepth == 0)
			{
				UndoUnit unit = _groupUnit;
				_groupUnit = null;
				if (unit.Changes.Count > 0)
				{
					Push(unit);
				}
			}
		}

		/// <summary>
		/// An open undo group; see BeginUndoGroup.
		/// </summary>
		public sealed class UndoGroup : IDisposable
		{
			private UndoEngine _engine;
			private int _start;
			private bool _committed;

			internal UndoGroup(UndoEngine engine, int start)
			{
				_engine = engine;
				_start = start;
			}

			public void Commit()
			{
				_committed = true;
				Dispose();
			}

			public void Dispose()
			{
				if (_engine != null)
				{
					UndoEngine engine = _engine;
					_engine = null;
					engine.EndGroup(_start, _committed);
				}
			}
		}

		private sealed class UndoUnit
		{
			public readonly string Label;
			public readonly ArrayList Changes = new ArrayList();

			public UndoUnit(string label)
			{
				this.Label = (label == null) ? string.Empty : label;
			}
		}

		/// <summary>
		/// One change as its sender raised it.
		/// </summary>
		private sealed class ChangeRecord
		{
			private object _sender;
			private ChangeEventArgs _args;

			public ChangeRecord(object sender, ChangeEventArgs args)
			{
				_sender = sender;
				_args = args;
			}

			public void Apply(bool undo)
			{
				PropertyChangeEventArgs property = _args as PropertyChangeEventArgs;
				if (property != null)
				{
					TypeDescriptor.GetProperties(_sender)[property.PropertyName].SetValue(
						_sender, undo ? property.OldValue : property.NewValue);
					return;
				}
				CollectionChangeEventArgs change = (CollectionChangeEventArgs)_args;
				IList list = (IList)_sender;
				switch (change.ChangeType)
				{
					case CollectionChangeType.CollectionChanged:
						Move(list, change.Item, change.Index, !undo);
						break;
					case CollectionChangeType.ItemRemoved:
						Move(list, change.Item, change.Index, undo);
						break;
					case CollectionChangeType.Cleared:
						if (undo)
						{
							foreach (object item in (ICollection)change.Item)
							{
								list.Add(item);
							}
						}
						else
						{
							list.Clear();
						}
						break;
				}
			}

			private static void Move(IList list, object item, int index, bool insert)
			{
				if (insert)
				{
					list.Insert(index, item);
				}
				else
				{
					list.Remove(item);
				}
			}
		}
	}
}

/*
 * An ordered list of commands that keeps each member's Owner pointing at itself and raises added,
 * removed and cleared notifications. The CollectionBase hooks do the bookkeeping: OnInsertComplete
 * sets Owner and raises CommandAdded, OnRemoveComplete clears Owner and raises CommandRemoved,
 * OnClear clears owners before the list is emptied, and OnClearComplete raises CommandsCleared. As
 * an IExecuteExceptionHandler it sits between a command and its own Owner, passing execution
 * errors upward or reporting them itself.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement.Design;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	[Editor(typeof(QuabeTro.Windows.Forms.CommandManagement.Design.CommandCollectionEditor), typeof(UITypeEditor))]

	public class CommandCollection : CollectionBase, IExecuteExceptionHandler
	{
		private object _owner;

		public CommandCollection()
		{
		}

		public event CommandEventHandler CommandAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				CommandAddedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				CommandAddedEvent -= value;
			}
		}
		private CommandEventHandler CommandAddedEvent;

		public event EventHandler CommandsCleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				CommandsClearedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				CommandsClearedEvent -= value;
			}
		}
		private EventHandler CommandsClearedEvent;

		public event CommandEventHandler CommandRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				CommandRemovedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				CommandRemovedEvent -= value;
			}
		}
		private CommandEventHandler CommandRemovedEvent;

		/// <summary>
		/// A duplicate is not inserted: adding A twice returns 0 both times, the count stays 1 and
		/// CommandAdded fires once.
		/// </summary>
		public int Add(Command cmd)
		{
			if (List.Contains(cmd))
			{
				return List.IndexOf(cmd);
			}
			return List.Add(cmd);
		}

		public void AddRange(Command [] cmds)
		{
			if ((cmds == null))
			{
				return;
			}
			foreach(Command c in cmds)
			{
				Add(c);
			}
		}

		/// <summary>
		/// A command not in the collection gives IndexOf -1, which RemoveAt rejects with
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Remove(Command cmd)
		{
			RemoveAt(List.IndexOf(cmd));
		}

		public Command this[int index]
		{
			get
			{
				return (Command) List[index];
			}
		}

		public bool Contains(Command cmd)
		{
			return List.Contains(cmd);
		}

		protected virtual void HandleExecuteException(Exception ex)
		{
			if ((ex == null))
			{
				return;
			}
			// Errors pass to this collection's Owner, which CommandManager sets to itself; without
			// a handling owner they are traced and shown here.
			if (Owner is IExecuteExceptionHandler)
			{
				((IExecuteExceptionHandler) Owner).HandleExecuteException(ex);
			}
			else
			{
				Trace.WriteLine(ex);
				Interaction.MsgBox(ex.Message, MsgBoxStyle.Exclamation, null);
			}
		}

		void IExecuteExceptionHandler.HandleExecuteException(Exception ex)
		{
			HandleExecuteException(ex);
		}

		protected internal object Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}

		/// <summary>
		/// Clear does not call OnRemoveComplete per item, so owners are reset here while the list
		/// can still be enumerated; CommandRemoved is not raised for cleared commands.
		/// </summary>
		protected override void OnClear()
		{
			foreach(object item in List)
			{
				if (item is Command)
				{
					((Command) item).Owner = null;
				}
			}
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if ((CommandsClearedEvent != null))
			{
				CommandsClearedEvent.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Owner is set before CommandAdded is raised, so handlers already see the command owned by
		/// this collection.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (value is Command)
			{
				((Command) value).Owner = this;
			}
			if ((CommandAddedEvent != null))
			{
				CommandAddedEvent.Invoke(this, new CommandEventArgs((Command) value));
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (value is Command)
			{
				((Command) value).Owner = null;
			}
			if ((CommandRemovedEvent != null))
			{
				CommandRemovedEvent.Invoke(this, new CommandEventArgs((Command) value));
			}
		}
	}
}

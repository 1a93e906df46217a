/*
 * A component for one user action that holds display state and raises CommandExecuted when
 * executed while enabled. Execute checks Enabled and calls OnExecute, which raises the event and
 * sends any exception a handler throws to HandleExecuteException. That method passes the exception
 * to Owner when Owner implements IExecuteExceptionHandler; otherwise it traces it and shows a
 * message box. CommandCollection sets Owner on insert and clears it on removal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement.Design;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	[DefaultEvent("CommandExecuted")]
	[DesignerAttribute(typeof(QuabeTro.Windows.Forms.CommandManagement.Design.CommandDesigner))]
	[DesignTimeVisible(false)]
	public class Command : Component
	{
		/// <summary>
		/// Backing delegate for CommandExecuted; the Synchronized accessors lock on this instance
		/// while handlers are combined or removed.
		/// </summary>
		private CommandEventHandler CommandExecutedEvent;

		public event CommandEventHandler CommandExecuted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				CommandExecutedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				CommandExecutedEvent -= value;
			}
		}

		private bool _enabled;
		private bool _checked;
		private bool _visible;
		private string _name;
		private object _owner;
		private string _groupName;
		private string _text;
		private string _sharedImageKey;

		/// <summary>
		/// The DefaultValue of true matches the constructor's initial value, so the designer treats
		/// true as unchanged.
		/// </summary>
		[DefaultValue(true)]
		public virtual bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		[DefaultValue(false)]
		public virtual bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				_checked = value;
			}
		}

		[DefaultValue(true)]
		public virtual bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}

		[DefaultValue(typeof(string), null)]
		public virtual string GroupName
		{
			get
			{
				return _groupName;
			}
			set
			{
				_groupName = value;
			}
		}

		[DefaultValue(typeof(string), null)]
		public virtual string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		[DefaultValue(typeof(string), null)]
		public virtual string SharedImageKey
		{
			get
			{
				return _sharedImageKey;
			}
			set
			{
				_sharedImageKey = value;
			}
		}

		/// <summary>
		/// A disabled command returns without raising CommandExecuted or reporting anything.
		/// </summary>
		public virtual void Execute()
		{
			if (Enabled)
			{
				OnExecute();
			}
		}

		/// <summary>
		/// Returns the explicit name if one is set, else the site's name, else an empty string, so
		/// it never returns null; an unsited command with no name gives "".
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				string result = _name;
				if ((result == null))
				{
					if ((Site != null))
					{
						result = Site.Name;
					}
					if ((result == null))
					{
						result = "";
					}
				}
				return result;
			}
			set
			{
				_name = value;
			}
		}

		public Command() : this(null)
		{
		}

		public Command(IContainer container)
		{
			_enabled = true;
			_visible = true;
			_groupName = string.Empty;
			_text = string.Empty;
			if ((container != null))
			{
				container.Add(this);
			}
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
		/// Invoking the multicast delegate stops at the first handler that throws, so later
		/// handlers are skipped for that call.
		/// </summary>
		protected virtual void OnExecute()
		{
			try
			{
				if ((CommandExecutedEvent != null))
				{
					CommandExecutedEvent.Invoke(this, new CommandEventArgs(this));
				}
			}
			catch ( Exception ex)
			{
				HandleExecuteException(ex);
			}
		}

		protected virtual void HandleExecuteException(Exception ex)
		{
			if ((ex == null))
			{
				return;
			}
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
	}
}

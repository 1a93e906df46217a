using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace QuabeTro.Windows.Forms
{
	/// <summary>
	/// Keeps the layout of the controls flagged with RestoreLayout per user between runs, in
	/// Application.UserAppDataRegistry: a form's bounds and window state, a docked panel's width
	/// (docked left or right) or height (top or bottom). It restores in the outermost EndInit and
	/// saves when the form closes or the control's handle is destroyed.
	/// </summary>
	[ProvideProperty("RestoreLayout", typeof(Control))]
	public class ControlLayoutRestorer : Component, ISupportInitialize, IExtenderProvider
	{
		private ArrayList _controls = new ArrayList();
		private int _initCount;

		public ControlLayoutRestorer()
		{
		}

		public ControlLayoutRestorer(IContainer container) : this()
		{
			container.Add(this);
		}

		public bool GetRestoreLayout(Control control)
		{
			return _controls.Contains(control);
		}

		public void SetRestoreLayout(Control control, bool value)
		{
			if (value == GetRestoreLayout(control))
			{
				return;
			}
			if (value)
			{
				_controls.Add(control);
				control.HandleDestroyed += new EventHandler(this.HandleSave);
				if (control is Form)
				{
					((Form)control).Closing += new CancelEventHandler(this.HandleSave);
				}
			}
			else
			{
				_controls.Remove(control);
				control.HandleDestroyed -= new EventHandler(this.HandleSave);
				if (control is Form)
				{
					((Form)control).Closing -= new CancelEventHandler(this.HandleSave);
				}
			}
		}

		public void BeginInit()
		{
			_initCount++;
		}

		/// <summary>
		/// The outermost EndInit restores every flagged control; this may happen more than once.
		/// </summary>
		public void EndInit()
		{
			if (_initCount > 0 && --_initCount == 0)
			{
				foreach (Control control in _controls)
				{
					Restore(control);
				}
			}
		}

		bool IExtenderProvider.CanExtend(object extendee)
		{
			return extendee is Control;
		}

		private void HandleSave(object sender, EventArgs e)
		{
			try
			{
				Control control = (Control)sender;
				string value = null;
				Form form = control as Form;
				if (form != null)
				{
					Rectangle bounds = (form.WindowState == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
					FormWindowState state = (form.WindowState == FormWindowState.Maximized) ? FormWindowState.Maximized : FormWindowState.Normal;
					value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", bounds.X, bounds.Y, bounds.Width, bounds.Height, (int)state);
				}
				else if (control.Dock == DockStyle.Left || control.Dock == DockStyle.Right)
				{
					value = control.Width.ToString(CultureInfo.InvariantCulture);
				}
				else if (control.Dock == DockStyle.Top || control.Dock == DockStyle.Bottom)
				{
					value = control.Height.ToString(CultureInfo.InvariantCulture);
				}
				if (value != null)
				{
					Application.UserAppDataRegistry.SetValue(GetKey(control), value);
				}
			}
			catch (Exception ex)
			{
				TraceHelper.TraceError(ex.ToString());
			}
		}

		private void Restore(Control control)
		{
			try
			{
				string value = Application.UserAppDataRegistry.GetValue(GetKey(control)) as string;
				if (value == null)
				{
					return;
				}
				int[] numbers = Array.ConvertAll(value.Split(','), delegate(string part) { return int.Parse(part, CultureInfo.InvariantCulture); });
				Form form = control as Form;
				if (form != null)
				{
					Rectangle bounds = new Rectangle(numbers[0], numbers[1], numbers[2], numbers[3]);
					Rectangle area = Screen.FromRectangle(bounds).WorkingArea;
					bounds.Size = new Size(Math.Min(bounds.Width, area.Width), Math.Min(bounds.Height, area.Height));
					// Bounds that no screen shows any more are left to the form's own start position.
					if (area.IntersectsWith(bounds))
					{
						form.StartPosition = FormStartPosition.Manual;
						form.Bounds = bounds;
					}
					form.WindowState = (FormWindowState)numbers[4];
				}
				else if (control.Dock == DockStyle.Left || control.Dock == DockStyle.Right)
				{
					control.Width = numbers[0];
				}
				else if (control.Dock == DockStyle.Top || control.Dock == DockStyle.Bottom)
				{
					control.Height = numbers[0];
				}
			}
			catch (Exception ex)
			{
				TraceHelper.TraceError(ex.ToString());
			}
		}

		/// <summary>
		/// The full type name of the form or user control that holds the control, and its name.
		/// </summary>
		private static string GetKey(Control control)
		{
			Control owner = control;
			while (!(owner is Form || owner is UserControl) && owner.Parent != null)
			{
				owner = owner.Parent;
			}
			return owner.GetType().FullName + "." + control.Name;
		}
	}
}

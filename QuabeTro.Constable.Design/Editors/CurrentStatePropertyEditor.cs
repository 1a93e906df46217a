/*
 * Edits the policy's current state through a drop-down list of all the policy's states. EditValue
 * fills a picker, opens it through the editor service and waits. The picker's Enter, Escape and
 * click events close the list and record in a shared flag whether Escape ended it.
 * ProcessDropDownResults then turns that flag into the returned value.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using QuabeTro.Design.Controls;
	using QuabeTro.Constable.Model;

	/// <summary>
	/// CurrentStatePropertyEditor
	/// </summary>
	public class CurrentStatePropertyEditor : UITypeEditor
	{
		#region Fields
		/// <summary>
		/// Kept from EditValue so the picker event handlers can close the drop-down.
		/// </summary>
		private IWindowsFormsEditorService _editorService;
		/// <summary>
		/// Set by ProcessItemSelection and read once DropDownControl returns.
		/// </summary>
		private bool _canceled;
		#endregion

		#region Methods

		/// <summary>
		/// GetEditStyle
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// EditValue
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (_editorService == null)
			{
				return value;
			}

			// This editor works only on the authorization context adapter; any other instance
			// keeps its value.
			AuthorizationContextPropertyGridAdapter adapter = context.Instance as AuthorizationContextPropertyGridAdapter;
			if (adapter == null)
			{
				return value;
			}

			DropDownPicker picker = new DropDownPicker();
			picker.Items = adapter.Policy.States;
			picker.EnterPressed += new KeyEventHandler(picker_EnterPressed);
			picker.EscapePressed += new KeyEventHandler(picker_EscapePressed);
			picker.ItemClicked += new EventHandler(picker_ItemClicked);
			picker.SelectedItem = adapter.Policy.CurrentState;

			// Reset for every edit, because the field would otherwise keep true from an earlier
			// Escape; a list closed without any picker event also leaves it false.
			_canceled = false;
			// Returns only after the drop-down closes, by which time the handlers have set the
			// flag.
			_editorService.DropDownControl(picker);

			// On cancel the result is the policy's current state, not the incoming value.
			return ProcessDropDownResults(adapter.Policy.CurrentState, picker, _canceled);
		}
		/// <summary>
		/// ProcessDropDownResults
		/// </summary>
		protected virtual object ProcessDropDownResults(State state, DropDownPicker picker, bool canceled)
		{
			if (canceled)
			{
				return state;
			}

			return picker.SelectedItem;
		}

		private void picker_EnterPressed(object sender, KeyEventArgs e)
		{
			ProcessItemSelection((DropDownPicker)sender, false);
		}

		private void picker_EscapePressed(object sender, KeyEventArgs e)
		{
			ProcessItemSelection((DropDownPicker)sender, true);
		}

		private void picker_ItemClicked(object sender, EventArgs e)
		{
			ProcessItemSelection((DropDownPicker)sender, false);
		}

		private void ProcessItemSelection(DropDownPicker picker, bool canceled)
		{
			// Detaching first means further keys or clicks on this picker no longer reach the
			// editor.
			picker.EnterPressed -= new KeyEventHandler(picker_EnterPressed);
			picker.EscapePressed -= new KeyEventHandler(picker_EscapePressed);
			picker.ItemClicked -= new EventHandler(picker_ItemClicked);

			if (_editorService == null)
			{
				return;
			}

			_canceled = canceled;
			_editorService.CloseDropDown();
		}
		#endregion
	}
}

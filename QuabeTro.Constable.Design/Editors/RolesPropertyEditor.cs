/*
 * Edits the adapter's list of role ids through a drop-down of checkboxes, one for each role in the
 * policy. EditValue fills the list, opens it and waits. When the selector reports that the user is
 * done, the handler records whether the choice was committed and closes the list.
 * ProcessDropDownResults then builds the result.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using QuabeTro.Constable.Design.Controls;
	using QuabeTro.Constable.Model;

	/// <summary>
	/// RolesPropertyEditor
	/// </summary>
	public class RolesPropertyEditor : UITypeEditor
	{
		#region Fields
		private IWindowsFormsEditorService _editorService;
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

			// Works only on the authorization context adapter; any other instance keeps its value.
			AuthorizationContextPropertyGridAdapter adapter = context.Instance as AuthorizationContextPropertyGridAdapter;
			if (adapter == null)
			{
				return value;
			}

			RolesSelectorControl rolesSelector = new RolesSelectorControl();
			rolesSelector.UserInteractionFinished += new EventHandler(selector_UserInteractionFinished);

			CheckedListBox list = rolesSelector.List;

			foreach (Role role in adapter.Policy.Roles)
			{
				// A role starts checked when its id is already in adapter.Roles; with policy roles
				// A, B and C and adapter.Roles holding B, only B starts checked.
				list.Items.Add(role.Id, adapter.Roles.Contains(role.Id));
			}

			// Reset for each edit, because the field outlives a single drop-down.
			_canceled = false;
			_editorService.DropDownControl(rolesSelector);

			return ProcessDropDownResults(adapter, list, _canceled);
		}
		/// <summary>
		/// ProcessDropDownResults
		/// </summary>
		protected virtual object ProcessDropDownResults(AuthorizationContextPropertyGridAdapter adapter, CheckedListBox list, bool canceled)
		{
			if (canceled)
			{
				// On cancel the adapter's existing collection itself is returned.
				return adapter.Roles;
			}

			// Builds a new collection of the checked ids in list order; if nothing is checked it
			// is empty.
			StringCollection roles = new StringCollection();

			foreach (string role in list.CheckedItems)
			{
				roles.Add(role);
			}

			return roles;
		}

		private void selector_UserInteractionFinished(object sender, EventArgs e)
		{
			RolesSelectorControl rolesSelector = (RolesSelectorControl)sender;
			rolesSelector.UserInteractionFinished -= new EventHandler(selector_UserInteractionFinished);

			// Anything other than a commit counts as cancel.
			_canceled = ! rolesSelector.IsCommitted;
			_editorService.CloseDropDown();
		}
		#endregion
	}
}

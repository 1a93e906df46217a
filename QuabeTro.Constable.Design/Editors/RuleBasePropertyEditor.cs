/*
 * Base drop-down editor for one named object of a rule, such as its state or role. A subclass's
 * GetNamedObject picks the object, and the collection that owns it, found through
 * DesignHelper.GetInternalOwner, supplies the choices. FilterNamedObjects,
 * PrepareForDropDownControl and ProcessDropDownResults are hooks that run in that order around the
 * modal drop-down. Picker events record in a shared flag whether Escape closed the list.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using QuabeTro.Design.Controls;
	using QuabeTro.Constable.Model;

	/// <summary>
	/// RuleBasePropertyEditor
	/// </summary>
	public abstract class RuleBasePropertyEditor : UITypeEditor
	{
		#region Fields
		/// <summary>
		/// Stored for each edit so the picker handlers can close the drop-down.
		/// </summary>
		private IWindowsFormsEditorService _editorService;
		/// <summary>
		/// Written by ProcessItemSelection and read after DropDownControl returns.
		/// </summary>
		private bool _canceled;
		#endregion

		#region Methods

		/// <summary>
		/// GetNamedObject
		/// </summary>
		public abstract NamedObjectBase GetNamedObject(RuleBase rule);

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

			RuleBase rule = context.Instance as RuleBase;
			// GetNamedObject runs only when the instance is a rule.
			NamedObjectBase namedObject = (rule == null) ? null : GetNamedObject(rule);
			NamedObjectCollectionBase namedObjects = DesignHelper.GetInternalOwner(namedObject) as NamedObjectCollectionBase;

			// Without a rule, a current object or an owning collection there is nothing to pick
			// from, and the value is returned unchanged.
			if (rule == null || namedObject == null || namedObjects == null)
			{
				return value;
			}

			DropDownPicker picker = new DropDownPicker();
			picker.Items = FilterNamedObjects(rule, namedObjects);
			picker.EnterPressed += new KeyEventHandler(picker_EnterPressed);
			picker.EscapePressed += new KeyEventHandler(picker_EscapePressed);
			picker.ItemClicked += new EventHandler(picker_ItemClicked);

			// Cleared before each drop-down, because the field keeps its value between edits.
			_canceled = false;
			// Runs after the handlers are attached and before the list opens; by default it
			// preselects the current object.
			PrepareForDropDownControl(namedObject, picker);

			_editorService.DropDownControl(picker);

			// Cancel restores namedObject; otherwise the picker's selection is returned, which may
			// be any listed item.
			return ProcessDropDownResults(namedObject, picker, _canceled);
		}
		/// <summary>
		/// FilterNamedObjects
		/// </summary>
		protected virtual ICollection FilterNamedObjects(RuleBase rule, NamedObjectCollectionBase namedObjects)
		{
			// By default the whole owning collection is offered, unfiltered.
			return namedObjects;
		}

		/// <summary>
		/// PrepareForDropDownControl
		/// </summary>
		protected virtual void PrepareForDropDownControl(NamedObjectBase namedObject, DropDownPicker picker)
		{
			picker.SelectedItem = namedObject;
		}

		/// <summary>
		/// ProcessDropDownResults
		/// </summary>
		protected virtual object ProcessDropDownResults(NamedObjectBase namedObject, DropDownPicker picker, bool canceled)
		{
			if (canceled)
			{
				return namedObject;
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

		/// <summary>
		/// Detaching all three handlers stops later events on the same picker from reaching this
		/// editor; the null check covers a handler firing when no editor service is stored.
		/// </summary>
		private void ProcessItemSelection(DropDownPicker picker, bool canceled)
		{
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

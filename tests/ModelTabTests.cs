/*
 * Runs the Model tab's Edit commands against a fresh SamplePolicy in a main window of its own.
 * After each command it checks the policy, the tree selection, the dirty flag and the undo
 * history. The constructor opens the window on the window thread and reaches the Model tab's
 * control and its policy tree through private fields. Dispose closes every window but the first.
 * The clone and paste tests show their dialogs modelessly and finish them through the OK command
 * or button, so the window thread is never blocked.
 */
using System;
using System.Windows.Forms;
using QuabeTro.ComponentModel;
using QuabeTro.Constable;
using QuabeTro.Constable.Design;
using QuabeTro.Constable.Design.Cloning;
using QuabeTro.Constable.Design.Controls;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Persistence;
using QuabeTro.Constable.Model;
using QuabeTro.Design.Controls;
using QuabeTro.Windows.Forms.CommandManagement;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The Model tab's Edit commands in a running main window.
	/// </summary>
	[Collection("Designer")]
	public class ModelTabTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test edits its own sample.
		/// </summary>
		private readonly SamplePolicy _sample = new SamplePolicy();
		private PolicyDesignForm _form;
		private PolicyDesignModelContextControl _model;
		private InstanceView _tree;

		public ModelTabTests()
		{
			UiThread.Run(delegate
			{
				_form = DesignerTests.StartDesigner();
				_form.PolicyDocument = new PolicyDocument(new FilePolicyStore(), _sample.Policy);
				// Assumes the Model tab is the first page and the context control is its first
				// control; another layout makes this cast fail.
				_model = (PolicyDesignModelContextControl)DesignerTests.Field<TabControl>(_form, "_tabs").TabPages[0].Controls[0];
				_tree = DesignerTests.Field<InstanceView>(_model, "_policyTree");
			});
		}

		public void Dispose()
		{
			UiThread.Run(delegate
			{
				DesignerTests.CloseDesigners();
			});
		}

		/// <summary>
		/// Selects the object in the tree, lets the commands refresh and runs the named one.
		/// </summary>
		private void Run(string command, object selection)
		{
			_tree.SelectedInstance = selection;
			// Idle is raised before Enabled is read, because command state follows the selection
			// only after an idle refresh. The assertion makes a command left disabled fail here,
			// with its field name as the message.
			Application.RaiseIdle(EventArgs.Empty);
			Command cmd = DesignerTests.Field<Command>(_model, command);
			Assert.True(cmd.Enabled, command);
			cmd.Execute();
			// A second Idle lets command state catch up with the change before the caller asserts.
			Application.RaiseIdle(EventArgs.Empty);
		}

		[Fact]
		public void NewRolesGetUniqueIdsAndAreSelected()
		{
			UiThread.Run(delegate
			{
				Run("_editNewRole", _sample.Policy.Roles);
				Run("_editNewRole", _sample.Policy.Roles);
				// The sample starts with two roles, so the new ones land at indexes 2 and 3, and
				// the second gets a numeric suffix to keep ids unique.
				Assert.Equal("Role", _sample.Policy.Roles[2].Id);
				Assert.Equal("Role1", _sample.Policy.Roles[3].Id);
				// The tree's selection is compared only after a pump, and it is passed through
				// GetRealObservedInstance before being compared with the model role.
				DesignFrameworkTests.Pump(300);
				Assert.Same(_sample.Policy.Roles[3], DesignHelper.GetRealObservedInstance(_tree.SelectedInstance));
				Assert.True(_form.PolicyDocument.IsDirty);
				// A trailing asterisk in the window title marks unsaved changes.
				Assert.EndsWith("*", _form.Text);
				Assert.Equal("New Role", _form.PolicyDocument.UndoEngine.UndoLabel);
			});
		}

		[Fact]
		public void CutIsUndoneAndPasteGivesAUniqueId()
		{
			UiThread.Run(delegate
			{
				Run("_editCut", _sample.Reviewer);
				Assert.False(_sample.Policy.Roles.Contains(_sample.Reviewer));
				Assert.Equal("Cut Role", _form.PolicyDocument.UndoEngine.UndoLabel);
				// Undo, run with the policy selected, puts back the same role object with its
				// owner, and the document counts as clean again.
				Run("_editUndo", _sample.Policy);
				Assert.Same(_sample.Policy.Roles, _sample.Reviewer.Owner);
				Assert.False(_form.PolicyDocument.IsDirty);

				// Paste follows Cut, and Reviewer exists again after Undo, so the pasted role is a
				// new object that gets the id Reviewer1.
				Run("_editPaste", _sample.Policy);
				Assert.Equal("Reviewer1", _sample.Policy.Roles[2].Id);
				Assert.NotSame(_sample.Reviewer, _sample.Policy.Roles[2]);
			});
		}

		[Fact]
		public void CloningARoleCopiesItsRulesInOneUndoStep()
		{
			UiThread.Run(delegate
			{
				CloningNamedObjectHandler handler = DesignHelper.GetCloningHandler(_sample.Author);
				// Author is the template, and the ID typed below names the copy.
				handler.TemplateObject = _sample.Author;
				UndoEngine engine = _form.PolicyDocument.UndoEngine;
				using (ClonePolicyObjectForm clone = new ClonePolicyObjectForm(handler, engine))
				{
					clone.Show();
					TextBox id = DesignerTests.Field<TextBox>(clone, "_clonedObjectId");
					id.Text = "Editor";
					// Delete typed in the new ID box, with a preview rule selected, edits the box only.
					InstanceView preview = DesignerTests.Field<InstanceView>(clone, "_previewRulesTree");
					// The preview tree's root is read by reflection and its first ActionRules
					// entry is selected, so a rule is selected when Delete arrives.
					preview.SelectedInstance = ((System.Collections.IList)preview.RootInstance.GetType().GetProperty("ActionRules").GetValue(preview.RootInstance, null))[0];
					id.Focus();
					Application.RaiseIdle(EventArgs.Empty);
					KeyEventArgs delete = new KeyEventArgs(Keys.Delete);
					// The dialog's KeyDown handler is invoked directly. Handled staying false
					// means Delete is left to the text box.
					typeof(ClonePolicyObjectForm).GetMethod("ClonePolicyObjectForm_KeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.Invoke(clone, new object[] { clone, delete });
					Assert.False(delete.Handled);
					// Executing the OK command creates the clone before the dialog is disposed.
					DesignerTests.Field<Command>(clone, "_cmdOk").Execute();
				}
				Role editor = _sample.Policy.Roles["Editor"];
				// The copied rules point at Editor and follow the existing ones. All of it is one
				// undo item, so a single Undo brings the roles and action rules back to two each.
				Assert.Same(editor, _sample.Policy.ActionRules[2].Role);
				Assert.Same(_sample.Create, _sample.Policy.ActionRules[2].Action);
				Assert.Same(editor, _sample.Policy.PropertyRules[1].Role);
				Assert.Equal(1, engine.UndoItems.Count);
				engine.Undo();
				Assert.Equal(2, _sample.Policy.Roles.Count);
				Assert.Equal(2, _sample.Policy.ActionRules.Count);
			});
		}

		[Fact]
		public void PastedRuleIsMatchedByIdAndCreatesTheMissingObject()
		{
			UiThread.Run(delegate
			{
				// The target has its own Draft, Approved and Reviewer objects but no actions, so
				// the paste must map references by id onto these and create the missing Approve
				// action.
				AuthorizationPolicy target = new AuthorizationPolicy();
				State draft = new State("Draft");
				target.States.Add(draft);
				target.States.Add(new State("Approved"));
				target.Roles.Add(new Role("Reviewer"));
				_form.PolicyDocument = new PolicyDocument(new FilePolicyStore(), target);

				// The rule as the clipboard hands it over: a copy in a copy of its policy.
				ActionRule pasted = DesignHelper.ClonePolicy(_sample.Policy).ActionRules[1];
				UndoEngine engine = _form.PolicyDocument.UndoEngine;
				using (PasteRuleForm paste = new PasteRuleForm(pasted, target, engine))
				{
					paste.Text = "Paste Action Rule";
					paste.Show();
					DesignerTests.Field<Button>(paste, "_ok").PerformClick();
				}
				// The pasted rule object itself is inserted, with each reference swapped for
				// target's object of the same id.
				Assert.Same(pasted, target.ActionRules[0]);
				Assert.Same(target.Roles[0], pasted.Role);
				Assert.Same(draft, pasted.State);
				Assert.Same(target.States[1], pasted.TargetState);
				Assert.Same(target.Actions["Approve"], pasted.Action);
				// The property grid edits the rule's references with the designer's converters and editors.
				System.ComponentModel.PropertyDescriptor role = System.ComponentModel.TypeDescriptor.GetProperties(pasted)["Role"];
				Assert.IsType<QuabeTro.Constable.Design.Converters.RolePropertyConverter>(role.Converter);
				Assert.IsType<QuabeTro.Constable.Design.Editors.RolePropertyEditor>(role.GetEditor(typeof(System.Drawing.Design.UITypeEditor)));
				// The undo label is the dialog's text set above. A single Undo removes both the
				// rule and the action it created.
				Assert.Equal("Paste Action Rule", engine.UndoLabel);
				engine.Undo();
				Assert.Empty(target.ActionRules);
				Assert.Empty(target.Actions);
			});
		}
	}
}

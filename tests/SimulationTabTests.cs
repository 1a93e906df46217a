/*
 * Drives the Simulation tab of a real designer window. The constructor opens the sample policy in
 * a designer, selects the tab and keeps its control and the adapter shown in its property grid.
 * Tests set the simulated state and roles through that adapter, raise Idle so the views catch up,
 * then read the views' panels or call their handlers through reflection. Views are switched
 * through the context command manager, matching each command by the type of its
 * PolicySimulationView property. GridEntry stands in for a property grid entry, so the drop-down
 * editors can run without a grid.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using QuabeTro.Constable.Design;
using QuabeTro.Constable.Design.Controls;
using QuabeTro.Constable.Design.Editors;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Persistence;
using QuabeTro.Design.Controls;
using QuabeTro.Windows.Forms.CommandManagement;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The Simulation tab in a running main window: the simulated user's roles and state chosen
	/// in its property grid, and both simulation views.
	/// </summary>
	[Collection("Designer")]
	public class SimulationTabTests : IDisposable
	{
		/// <summary>
		/// Each test instance builds its own sample, so state changes made by executing actions do
		/// not carry over between tests.
		/// </summary>
		private readonly SamplePolicy _sample = new SamplePolicy();
		private PolicyDesignSimulationContextControl _simulation;
		private AuthorizationContextPropertyGridAdapter _context;

		public SimulationTabTests()
		{
			UiThread.Run(delegate
			{
				PolicyDesignForm form = DesignerTests.StartDesigner();
				form.PolicyDocument = new PolicyDocument(new FilePolicyStore(), _sample.Policy);
				TabControl tabs = DesignerTests.Field<TabControl>(form, "_tabs");
				tabs.SelectedIndex = 1;
				DesignFrameworkTests.Pump(300);
				// The pump before this line lets the selected tab create its control, which is
				// then read as the page's first control.
				_simulation = (PolicyDesignSimulationContextControl)tabs.TabPages[1].Controls[0];
				_context = (AuthorizationContextPropertyGridAdapter)DesignerTests.Field<PropertyGrid>(_simulation, "_viewProps").SelectedObject;
			});
		}

		public void Dispose()
		{
			UiThread.Run(DesignerTests.CloseDesigners);
		}

		/// <summary>
		/// Switches to the simulation view of the given type, as its View menu item does.
		/// </summary>
		private T ShowView<T>() where T : Control
		{
			// The first command whose view is a T is executed, and that same view is returned. If
			// no command matches, the method throws with T's name.
			foreach (Command command in _simulation.GetContextCommandManager().Commands)
			{
				System.Reflection.PropertyInfo view = command.GetType().GetProperty("PolicySimulationView");
				if (view != null && view.GetValue(command, null) is T)
				{
					command.Execute();
					return (T)view.GetValue(command, null);
				}
			}
			throw new InvalidOperationException(typeof(T).Name);
		}

		private void Simulate(string role, QuabeTro.Constable.Model.State state)
		{
			_context.CurrentState = state;
			// Roles is given a new collection, filled, then assigned to itself. The second
			// assignment runs the setter again after the Add, which a direct Add does not do.
			_context.Roles = new StringCollection();
			_context.Roles.Add(role);
			_context.Roles = _context.Roles;
			// The Idle pass lets the views catch up with the new state and roles before the test
			// reads them.
			Application.RaiseIdle(EventArgs.Empty);
		}

		private static Control.ControlCollection Panel(PolicySimulationViewFormControl view, string name)
		{
			return DesignerTests.Field<Panel>(view, name).Controls;
		}

		[Fact]
		public void BothViewsShowWhatTheChosenRolesMayDoInTheChosenState()
		{
			UiThread.Run(delegate
			{
				InstanceView tree = DesignerTests.Field<InstanceView>(ShowView<DefaultPolicySimulationViewControl>(), "_view");
				Simulate("Reviewer", _sample.Draft);
				// As Reviewer in Draft the Approve action can be selected. Title is not in the
				// view, so selecting it leaves the selection null.
				tree.SelectedInstance = _sample.Approve;
				Assert.Same(_sample.Approve, tree.SelectedInstance);
				tree.SelectedInstance = _sample.Title;
				Assert.Null(tree.SelectedInstance);

				PolicySimulationViewFormControl form = ShowView<PolicySimulationViewFormControl>();
				Application.RaiseIdle(EventArgs.Empty);
				Assert.IsType<Label>(Panel(form, "_topPanel")[0]);
				Simulate("Author", _sample.Draft);
				// The control at index 1 of the bottom panel is the title box, tied to TitleRule
				// through Tag. It is editable because that rule gives Author the property in
				// Draft.
				TextBox title = (TextBox)Panel(form, "_bottomPanel")[1];
				Assert.Same(_sample.TitleRule, title.Tag);
				Assert.False(title.ReadOnly);
			});
		}

		[Fact]
		public void ExecutingAnActionMovesToItsTargetState()
		{
			UiThread.Run(delegate
			{
				PolicySimulationViewFormControl form = ShowView<PolicySimulationViewFormControl>();
				Simulate("Author", _sample.New);
				// As Author in New the first control is the CreateDocument button, whose caption
				// is the action's id.
				Button create = (Button)Panel(form, "_topPanel")[0];
				Assert.Equal("CreateDocument", create.Text);
				create.PerformClick();
				Application.RaiseIdle(EventArgs.Empty);
				// Executing CreateRule moves the policy's CurrentState from New to Draft.
				Assert.Same(_sample.Draft, _sample.Policy.CurrentState);
				Assert.IsType<TextBox>(Panel(form, "_bottomPanel")[1]);

				DefaultPolicySimulationViewControl treeView = ShowView<DefaultPolicySimulationViewControl>();
				Simulate("Reviewer", _sample.Draft);
				DesignerTests.Field<InstanceView>(treeView, "_view").SelectedInstance = _sample.Approve;
				// ExecuteSelectedAction is private and is called through reflection. As Reviewer
				// in Draft with Approve selected, it moves the state to Approved.
				typeof(DefaultPolicySimulationViewControl).GetMethod("ExecuteSelectedAction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(treeView, null);
				Assert.Same(_sample.Approved, _sample.Policy.CurrentState);
			});
		}

		[Fact]
		public void DisablingARuleFromTheContextMenuRebuildsTheView()
		{
			UiThread.Run(delegate
			{
				PolicySimulationViewFormControl form = ShowView<PolicySimulationViewFormControl>();
				Simulate("Author", _sample.Draft);
				// The rule the context menu acts on is set by hand, standing in for opening the
				// menu over the title box. The click then turns the enabled rule off, and after
				// Idle the box is read-only.
				typeof(PolicySimulationViewFormControl).GetField("_contextMenuRule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.SetValue(form, _sample.TitleRule);
				DesignerTests.Field<MenuItem>(form, "_enableRule").PerformClick();
				Application.RaiseIdle(EventArgs.Empty);
				Assert.False(_sample.TitleRule.IsEnabled);
				Assert.True(((TextBox)Panel(form, "_bottomPanel")[1]).ReadOnly);
			});
		}

		[Fact]
		public void DocumentGivenBeforeTheFirstActivationFillsThePropertyGrid()
		{
			UiThread.Run(delegate
			{
				using (PolicyDesignSimulationContextControl control = new PolicyDesignSimulationContextControl())
				{
					// The document is given before ContextActivated, which shows the grid is still
					// filled once activation comes.
					control.PolicyDocument = new PolicyDocument(new FilePolicyStore(), _sample.Policy);
					control.ContextActivated(PolicyDesignForm.GetActiveForms()[0]);
					Assert.IsType<AuthorizationContextPropertyGridAdapter>(DesignerTests.Field<PropertyGrid>(control, "_viewProps").SelectedObject);
				}
			});
		}

		/// <summary>
		/// A property grid entry as Mono's grid hands it to an editor: its context serves nothing,
		/// the provider serves the drop-down, which here picks as the user would.
		/// </summary>
		private sealed class GridEntry : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			private readonly object _instance;
			private readonly Action<Control> _pick;

			public GridEntry(object instance, Action<Control> pick)
			{
				_instance = instance;
				_pick = pick;
			}

			public object Edit(UITypeEditor editor, object value = null)
			{
				// EditValue gets this entry as its context and a provider that serves only this
				// entry as IWindowsFormsEditorService, so the editor's drop-down reaches _pick.
				return editor.EditValue(this, new Provider(this), value);
			}

			public IContainer Container { get { return null; } }
			public object Instance { get { return _instance; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			public object GetService(Type serviceType) { return null; }
			public void CloseDropDown() { }
			/// <summary>
			/// _pick makes its choice before the editor reads the value back. A null _pick works
			/// only when the editor never opens its drop-down.
			/// </summary>
			public void DropDownControl(Control control) { _pick(control); }
			/// <summary>
			/// ShowDialog always answers Cancel, so modal editors get no choice from this entry.
			/// </summary>
			public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }

			private sealed class Provider : IServiceProvider
			{
				private readonly GridEntry _entry;
				public Provider(GridEntry entry) { _entry = entry; }
				public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? _entry : null; }
			}
		}

		[Fact]
		public void PropertyGridDropDownsPickTheSimulatedStateRolesAndARulesReferences()
		{
			UiThread.Run(delegate
			{
				// The state editor on the adapter returns whatever state the picker was set to.
				Assert.Same(_sample.Approved, new GridEntry(_context, delegate(Control picker) { ((DropDownPicker)picker).SelectedItem = _sample.Approved; })
					.Edit(new CurrentStatePropertyEditor()));
				// Item 1 is checked, and the result's first entry is the sample's second role,
				// Reviewer.
				StringCollection roles = (StringCollection)new GridEntry(_context, delegate(Control selector) { ((RolesSelectorControl)selector).List.SetItemChecked(1, true); })
					.Edit(new RolesPropertyEditor());
				Assert.Equal(new[] { "Reviewer" }, new[] { roles[0] });
				// With a single rule as the instance, the state editor picks from the policy's
				// states.
				Assert.Same(_sample.Approved, new GridEntry(_sample.TitleRule, delegate(Control picker) { ((DropDownPicker)picker).SelectedItem = _sample.Approved; })
					.Edit(new StatePropertyEditor()));
				// With several rules selected the grid's instance is no rule, and the value is kept.
				Assert.Same(_sample.Draft, new GridEntry(new object[] { _sample.TitleRule, _sample.ApproveRule }, null).Edit(new StatePropertyEditor(), _sample.Draft));
			});
		}
	}
}

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using QuabeTro.ComponentModel;
using QuabeTro.Constable.Model;

using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.Constable.Design.Forms
{
	/// <summary>
	/// Edits a new or pasted rule before OK adds it to the policy in one undo step. Each field
	/// offers the policy's objects; a typed Id that no object has creates that object. A pasted
	/// rule's objects are matched to the policy's by Id. Cancel adds nothing.
	/// </summary>
	public class PasteRuleForm : System.Windows.Forms.Form
	{
		private RuleBase _rule;
		private AuthorizationPolicy _policy;
		private UndoEngine _undoEngine;

		private System.Windows.Forms.Label _protectedObjectLabel;
		private System.Windows.Forms.ComboBox _protectedObject;
		private System.Windows.Forms.ComboBox _role;
		private System.Windows.Forms.ComboBox _state;
		private System.Windows.Forms.ComboBox _targetState;
		private System.Windows.Forms.Button _ok;
		private System.Windows.Forms.Button _cancel;

		public PasteRuleForm(RuleBase rule, AuthorizationPolicy policy, UndoEngine undoEngine)
		{
			ValidationHelper.ValidateNotNullArgument(rule, "rule");
			ValidationHelper.ValidateNotNullArgument(policy, "policy");
			_rule = rule;
			_policy = policy;
			_undoEngine = undoEngine;

			_protectedObjectLabel = new System.Windows.Forms.Label();
			_protectedObject = AddField(0, _protectedObjectLabel, ProtectedObjectCollection, rule.ProtectedObject);
			_role = AddField(1, NewLabel("Role"), policy.Roles, rule.Role);
			_state = AddField(2, NewLabel("State"), policy.States, rule.State);
			if (rule is ActionRule)
			{
				_targetState = AddField(3, NewLabel("TargetState"), policy.States, ((ActionRule)rule).TargetState);
			}
			InitializeComponent();
			UpdateOkButton(this, EventArgs.Empty);
		}

		/// <summary>
		/// The mnemonic label of the action or property field, such as "&amp;Action".
		/// </summary>
		public string ProtectedObjectLabel
		{
			get { return _protectedObjectLabel.Text; }
			set { _protectedObjectLabel.Text = value; }
		}

		private NamedObjectCollectionBase ProtectedObjectCollection
		{
			get { return (_rule is ActionRule) ? (NamedObjectCollectionBase)_policy.Actions : _policy.Properties; }
		}

		private void InitializeComponent()
		{
			int top = (_targetState == null ? 3 : 4) * 48 + 16;
			this._ok = new System.Windows.Forms.Button();
			this._cancel = new System.Windows.Forms.Button();
			// 
			// _ok
			// 
			this._ok.Location = new System.Drawing.Point(176, top);
			this._ok.Name = "_ok";
			this._ok.Size = new System.Drawing.Size(72, 23);
			this._ok.Text = "OK";
			this._ok.Click += new System.EventHandler(this._ok_Click);
			// 
			// _cancel
			// 
			this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancel.Location = new System.Drawing.Point(256, top);
			this._cancel.Name = "_cancel";
			this._cancel.Size = new System.Drawing.Size(72, 23);
			this._cancel.Text = "Cancel";
			// 
			// PasteRuleForm
			// 
			this.AcceptButton = this._ok;
			this.CancelButton = this._cancel;
			this.ClientSize = new System.Drawing.Size(344, top + 39);
			this.Controls.Add(this._ok);
			this.Controls.Add(this._cancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasteRuleForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		}

		private static System.Windows.Forms.Label NewLabel(string propertyName)
		{
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.Text = "&" + DesignHelper.GetTypeDisplayName(propertyName);
			return label;
		}

		/// <summary>
		/// Adds a label and a drop-down of the collection's objects, showing the policy's object
		/// with the Id of the given one, or that Id when the policy has none.
		/// </summary>
		private ComboBox AddField(int row, System.Windows.Forms.Label label, NamedObjectCollectionBase choices, NamedObjectBase current)
		{
			label.Location = new System.Drawing.Point(16, 16 + row * 48);
			label.Size = new System.Drawing.Size(312, 16);
			ComboBox field = new ComboBox();
			field.Location = new System.Drawing.Point(16, 32 + row * 48);
			field.Size = new System.Drawing.Size(312, 21);
			field.DropDownStyle = ComboBoxStyle.DropDown;
			foreach (NamedObjectBase item in choices)
			{
				field.Items.Add(item);
			}
			if (current != null)
			{
				NamedObjectBase match = choices.LookupItemById(current.Id, false);
				if (match != null)
				{
					field.SelectedItem = match;
				}
				else
				{
					field.Text = current.Id;
				}
			}
			field.TextChanged += new EventHandler(this.UpdateOkButton);
			this.Controls.Add(label);
			this.Controls.Add(field);
			return field;
		}

		private void UpdateOkButton(object sender, EventArgs e)
		{
			bool complete = true;
			foreach (ComboBox field in new ComboBox[] { _protectedObject, _role, _state, _targetState })
			{
				complete &= (field == null || field.Text.Trim().Length > 0);
			}
			if (_ok != null)
			{
				_ok.Enabled = complete;
			}
		}

		/// <summary>
		/// The chosen object, else the policy's object with the typed Id, else a new object of
		/// that Id added to the policy.
		/// </summary>
		private NamedObjectBase Resolve(ComboBox field, NamedObjectCollectionBase choices, Type type)
		{
			if (field.SelectedItem != null && field.Text == field.SelectedItem.ToString())
			{
				return (NamedObjectBase)field.SelectedItem;
			}
			string id = field.Text.Trim();
			NamedObjectBase item = choices.LookupItemById(id, false);
			if (item == null)
			{
				item = (NamedObjectBase)DesignHelper.CreateInstance(type, new Type[] { typeof(string) }, new object[] { id });
				choices.Add(item);
			}
			return item;
		}

		private void _ok_Click(object sender, EventArgs e)
		{
			try
			{
				UndoEngine engine = _undoEngine;
				if (engine == null)
				{
					engine = new UndoEngine();
				}
				// The created objects and the rule form one undo step.
				using (UndoEngine.UndoGroup group = engine.BeginUndoGroup(this.Text))
				{
					// A pasted rule still belongs to the clipboard's copy of its policy.
					IList owner = DesignHelper.GetInternalOwner(_rule);
					if (owner != null)
					{
						owner.Remove(_rule);
					}
					ActionRule actionRule = _rule as ActionRule;
					if (actionRule != null)
					{
						actionRule.Action = (Action)Resolve(_protectedObject, _policy.Actions, typeof(Action));
						actionRule.TargetState = (State)Resolve(_targetState, _policy.States, typeof(State));
					}
					else
					{
						((PropertyRule)_rule).Property = (Property)Resolve(_protectedObject, _policy.Properties, typeof(Property));
					}
					_rule.Role = (Role)Resolve(_role, _policy.Roles, typeof(Role));
					_rule.State = (State)Resolve(_state, _policy.States, typeof(State));
					if (actionRule != null)
					{
						_policy.ActionRules.Add(actionRule);
					}
					else
					{
						_policy.PropertyRules.Add(_rule);
					}
					group.Commit();
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception ex)
			{
				DesignHelper.ShowError(ex);
			}
		}
	}
}

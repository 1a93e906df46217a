using System;

using QuabeTro.Constable.Model;


namespace QuabeTro.Constable.Design.Cloning
{
	/// <summary>
	/// Cloning handler for the <see cref="Model.Action"/> objects.
	/// Cloning actions override cloning actionrules for the entire policy (actions are global to the policy).
	/// </summary>
	public class CloningActionHandler : CloningNamedObjectHandler
	{
        /// <summary>
        /// Actions are referenced only by action rules, so only those are cloned.
        /// </summary>
        public override bool ClonesActionRules
        {
            get { return true; }
        }

        /// <summary>
        /// Property rules do not reference an action, so the property rule members throw
        /// NotSupportedException.
        /// </summary>
        public override bool ClonesPropertyRules
        {
            get { return false; }
        }

		/// <summary>
		/// Returns the type of the named object this handler works with.
		/// </summary>
		/// <returns></returns>
		public override Type GetTemplateObjectBaseType()
		{
			return typeof(Model.Action);
		}

        /// <summary>
        /// Returns the caption of the dialog that will be shown.
        /// </summary>
        public override string DialogCaption
        {
            get { return ResHelper.GetString("Info.CloningActionHandlerCaption"); }
        }

		/// <summary>
		/// Returns a description of what the handler is used for.
		/// </summary>
		public override string DialogInfoTip
		{
			get { return ResHelper.GetString("Info.CloningActionHandlerInfoTip"); }
		}

        /// <summary>
        /// Returns the collection that the template object (see the <see cref="CloningNamedObjectHandler.TemplateObject"/> property) resides in.
        /// </summary>
        /// <returns></returns>
        public override NamedObjectCollectionBase GetTemplateObjectPolicyCollection()
        {
            // An initialized handler has a policy, so this returns that policy's Actions
            // collection.
            AssertInitialized();

            return this.TemplateObjectPolicy.Actions;
        }

        /// <summary>
        /// Returns the collection of <see cref="ActionRule"/> objects that should be cloned.
        /// </summary>
        /// <param name="actionRules">The already existing collection to add items to</param>
        public override void GetActionRulesToBeCloned(ActionRuleCollection actionRules)
        {
            // Matching rules are appended to the caller's collection, which is not cleared first.
            AssertInitialized();

            // clone all action rules that use the template object
            foreach (ActionRule rule in TemplateObjectPolicy.ActionRules)
            {
                // This calls Equals on each rule's Action, so a rule with a null Action would
                // throw here.
                if (rule.Action.Equals(TemplateObject))
                    actionRules.Add(rule);
            }
        }

        /// <summary>
        /// Returns the collection of <see cref="PropertyRule"/> objects that should be cloned.
        /// </summary>
        /// <param name="propertyRules">The already existing collection to add items to</param>
        public override void GetPropertyRulesToBeCloned(PropertyRuleCollection propertyRules)
        {
            // Not supported because ClonesPropertyRules is false; callers must check that flag
            // first.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns constructor arguments for the <see cref="ActionRule"/> object being cloned.
        /// </summary>
        /// <param name="templateRule">The rule that should be cloned.</param>
        /// <param name="clonedObject">The named object that the rule should be cloned for.</param>
        /// <param name="action">An <see cref="Model.Action"/> that the cloned rule will be constructed with.</param>
        /// <param name="role">A <see cref="Role"/> that the cloned rule will be constructed with.</param>
        /// <param name="state">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <param name="targetState">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <returns>True if the rule fits the criteria of the cloning object and the cloned rule should therefore be constructed; false otherwise.</returns>
        public override bool GetClonedActionRuleConstructorArguments(ActionRule templateRule,
            NamedObjectBase clonedObject, ref Model.Action action, ref Role role, ref State state, ref State targetState)
        {
            // Only the action is replaced. Role, state and target state keep whatever values the
            // caller passed in, which are presumably those of the template rule. A clonedObject
            // that is not an Action makes this null.
            action = clonedObject as Model.Action;
            // Always true, so every rule that is collected gets cloned.
            return true;
        }

        /// <summary>
        /// Returns constructor arguments for the <see cref="PropertyRule"/> object being cloned.
        /// </summary>
        /// <param name="templateRule">The rule that should be cloned.</param>
        /// <param name="clonedObject">The named object that the rule should be cloned for.</param>
        /// <param name="property">A <see cref="Property"/> that the cloned rule will be constructed with.</param>
        /// <param name="role">A <see cref="Role"/> that the cloned rule will be constructed with.</param>
        /// <param name="state">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <returns>True if the rule fits the criteria of the cloning object and the cloned rule should therefore be constructed; false otherwise.</returns>
        public override bool GetClonedPropertyRuleConstructorArguments(PropertyRule templateRule,
            NamedObjectBase clonedObject, ref Property property, ref Role role, ref State state)
        {
            // Not supported because ClonesPropertyRules is false.
            throw new NotSupportedException();
        }
    }
}

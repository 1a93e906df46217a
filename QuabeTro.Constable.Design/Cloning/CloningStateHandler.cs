using System;
using QuabeTro.Constable.Model;


namespace QuabeTro.Constable.Design.Cloning
{
	/// <summary>
	/// Cloning handler for the <see cref="State"/> objects.
	/// </summary>
	public class CloningStateHandler : CloningNamedObjectHandler
	{
        /// <summary>
        /// States appear in both kinds of rule, so both kinds are cloned.
        /// </summary>
        public override bool ClonesActionRules
        {
            get { return true; }
        }

        /// <summary>
        /// Property rules carry a state as well, so they are cloned too.
        /// </summary>
        public override bool ClonesPropertyRules
        {
            get { return true; }
        }

		/// <summary>
		/// Returns the type of the named object this handler works with.
		/// </summary>
		/// <returns></returns>
		public override Type GetTemplateObjectBaseType()
		{
			// Only State templates belong to this handler.
			return typeof(State);
		}

        /// <summary>
        /// Returns the caption of the dialog that will be shown.
        /// </summary>
        public override string DialogCaption
        {
            get { return ResHelper.GetString("Info.CloningStateHandlerCaption"); }
        }

		/// <summary>
		/// Returns a description of what the handler is used for.
		/// </summary>
		public override string DialogInfoTip
		{
			get { return ResHelper.GetString("Info.CloningStateHandlerInfoTip"); }
		}

        /// <summary>
        /// Returns the collection that the template object (see the <see cref="CloningNamedObjectHandler.TemplateObject"/> property) resides in.
        /// </summary>
        /// <returns></returns>
        public override NamedObjectCollectionBase GetTemplateObjectPolicyCollection()
        {
            AssertInitialized();

            // An initialized handler has a policy, so this returns that policy's States
            // collection.
            return this.TemplateObjectPolicy.States;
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
                // Only rule.State is compared. An action rule that uses the template only as its
                // target state is not collected.
                if (rule.State.Equals(TemplateObject))
                    actionRules.Add(rule);
            }
        }

        /// <summary>
        /// Returns the collection of <see cref="PropertyRule"/> objects that should be cloned.
        /// </summary>
        /// <param name="propertyRules">The already existing collection to add items to</param>
        public override void GetPropertyRulesToBeCloned(PropertyRuleCollection propertyRules)
        {
            // Matching rules are appended to the caller's collection, which is not cleared first.
            AssertInitialized();

            // clone all property rules that use the template object
            foreach (PropertyRule rule in TemplateObjectPolicy.PropertyRules)
            {
                // This calls Equals on each rule's State, so a rule with a null State would throw
                // here.
                if (rule.State.Equals(TemplateObject))
                    propertyRules.Add(rule);
            }
        }

        /// <summary>
        /// Returns constructor arguments for the <see cref="ActionRule"/> object being cloned.
        /// </summary>
        /// <param name="templateRule">The rule that should be cloned.</param>
        /// <param name="clonedObject">The named object that the rule should be cloned for.</param>
        /// <param name="action">An <see cref="QuabeTro.Constable.Model.Action"/> that the cloned rule will be constructed with.</param>
        /// <param name="role">A <see cref="Role"/> that the cloned rule will be constructed with.</param>
        /// <param name="state">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <param name="targetState">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <returns>True if the rule fits the criteria of the cloning object and the cloned rule should therefore be constructed; false otherwise.</returns>
        public override bool GetClonedActionRuleConstructorArguments(ActionRule templateRule,
            NamedObjectBase clonedObject, ref Model.Action action, ref Role role, ref State state, ref State targetState)
        {
            // Only state is replaced; targetState keeps the value passed in, so a transition keeps
            // its original target.
            state = clonedObject as State;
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
            // Only the state is replaced, and the property and role stay as passed in.
            state = clonedObject as State;
            // Always true, so every rule that is collected gets cloned.
            return true;
        }
    }
}

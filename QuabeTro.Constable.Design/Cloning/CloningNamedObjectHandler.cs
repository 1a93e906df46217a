using System;

using QuabeTro.Constable.Model;


namespace QuabeTro.Constable.Design.Cloning
{
	/// <summary>
	/// Provides the base class for handlers dealing with named objects cloning policies for the purpose of reuse.
	/// </summary>
	public abstract class CloningNamedObjectHandler
	{
        #region Fields
        /// <summary>
        /// The policy that contains the _templateObject.
        /// </summary>
        private AuthorizationPolicy _templateObjectPolicy;

        /// <summary>
        /// The object that will be cloned.
        /// </summary>
        private NamedObjectBase _templateObject;
        #endregion

        #region Abstract properties
        /// <summary>
        /// Returns the caption of the dialog that will be shown.
        /// </summary>
        public abstract string DialogCaption
        {
            // Text shown as the caption of the cloning dialog for this kind of object.
            get;
        }

		/// <summary>
		/// Returns the description of the dialog that tells about the handler.
		/// </summary>
		public abstract string DialogInfoTip
		{
			// Short explanation shown in the cloning dialog of what this handler clones.
			get;
		}

		/// <summary>
		/// Returns the type of the named object this handler works with.
		/// </summary>
		/// <returns></returns>
		public abstract Type GetTemplateObjectBaseType();

        /// <summary>
        /// Returns the collection that the template object resides in.
        /// </summary>
        /// <returns></returns>
        public abstract NamedObjectCollectionBase GetTemplateObjectPolicyCollection();
        #endregion

        #region Abstract methods
        /// <summary>
        /// Indicates whether the implementation clones <see cref="ActionRule"/> objects.
        /// </summary>
        public abstract bool ClonesActionRules
        {
            // When this is false, callers must not call GetActionRulesToBeCloned or
            // GetClonedActionRuleConstructorArguments, because the concrete handlers throw
            // NotSupportedException.
            get;
        }

        /// <summary>
        /// Indicates whether the implementation clones <see cref="PropertyRule"/> objects.
        /// </summary>
        public abstract bool ClonesPropertyRules
        {
            // When this is false, callers must not call GetPropertyRulesToBeCloned or
            // GetClonedPropertyRuleConstructorArguments, because the concrete handlers throw
            // NotSupportedException.
            get;
        }

        /// <summary>
        /// Returns the collection of <see cref="ActionRule"/> objects that should be cloned.
        /// </summary>
        /// <param name="actionRules">The already existing collection to add items to</param>
        public abstract void GetActionRulesToBeCloned(ActionRuleCollection actionRules);

        /// <summary>
        /// Returns the collection of <see cref="PropertyRule"/> objects that should be cloned.
        /// </summary>
        /// <param name="propertyRules">The already existing collection to add items to</param>
        public abstract void GetPropertyRulesToBeCloned(PropertyRuleCollection propertyRules);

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
        public abstract bool GetClonedActionRuleConstructorArguments(ActionRule templateRule,
            NamedObjectBase clonedObject, ref Model.Action action, ref Role role, ref State state, ref State targetState);

        /// <summary>
        /// Returns constructor arguments for the <see cref="PropertyRule"/> object being cloned.
        /// </summary>
        /// <param name="templateRule">The rule that should be cloned.</param>
        /// <param name="clonedObject">The named object that the rule should be cloned for.</param>
        /// <param name="property">A <see cref="Property"/> that the cloned rule will be constructed with.</param>
        /// <param name="role">A <see cref="Role"/> that the cloned rule will be constructed with.</param>
        /// <param name="state">A <see cref="State"/> that the cloned rule will be constructed with.</param>
        /// <returns>True if the rule fits the criteria of the cloning object and the cloned rule should therefore be constructed; false otherwise.</returns>
        public abstract bool GetClonedPropertyRuleConstructorArguments(PropertyRule templateRule,
            NamedObjectBase clonedObject, ref Property property, ref Role role, ref State state);
        #endregion

        /// <summary>
        /// Gets or sets the <see cref="NamedObjectBase"/> that should be cloned.
        /// </summary>
        /// <value></value>
        public virtual NamedObjectBase TemplateObject
        {
            // Null until the template has been set. Every rule lookup in the subclasses depends on
            // this value.
            get { return this._templateObject; }
            set
            {
                // The owning policy is worked out again each time the template is set. A template
                // that has no owning policy throws here, before either field is assigned.
                this._templateObjectPolicy = GetTemplateObjectPolicyCore(value);
                this._templateObject = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="AuthorizationPolicy"/> that contains the <see cref="TemplateObject"/>.
        /// </summary>
        public AuthorizationPolicy TemplateObjectPolicy
        {
            // Read-only and always derived from TemplateObject, so the two cannot be set
            // separately.
            get { return this._templateObjectPolicy; }
        }

        /// <summary>
        /// Performs initialization of an <see cref="ActionRule"/> after it has been cloned from the template objects and before it's added to the policy.
        /// This is where the implementation can, for example, modify the name of the cloned rule.
        /// </summary>
        /// <param name="newRule">The new rule that has been cloned from the template object.</param>
        /// <returns>True if the new rule should be added to the policy, false otherwise.</returns>
        public virtual bool InitializeClonedActionRule(ActionRule newRule)
        {
            // The default accepts every cloned rule. Overrides can return false to keep a rule out
            // of the policy.
            ValidationHelper.ValidateNotNullArgument(newRule, "newRule");
            return true;
        }

        /// <summary>
        /// Performs initialization of an <see cref="PropertyRule"/> after it has been cloned from the template objects and before it's added to the policy.
        /// This is where the implementation can, for example, modify the name of the cloned rule.
        /// </summary>
        /// <param name="newRule">The new rule that has been cloned from the template object.</param>
        /// <returns>True if the new rule should be added to the policy, false otherwise.</returns>
        public virtual bool InitializeClonedPropertyRule(PropertyRule newRule)
        {
            // The default accepts every cloned rule. Overrides can return false to keep a rule out
            // of the policy.
            ValidationHelper.ValidateNotNullArgument(newRule, "newRule");
            return true;
        }

        /// <summary>
		/// Provides a template implementation of the <see cref="TemplateObject"/> property setter.
		/// Implementations should set this property using this method.
		/// </summary>
        /// <param name="templateObject"></param>
		/// <returns></returns>
        protected AuthorizationPolicy GetTemplateObjectPolicyCore(ObjectBase templateObject)
        {
            // Setting the template to null also clears the policy, which puts the handler back
            // into the uninitialized state.
            if (templateObject == null)
                return null;

            ObjectCollectionBase collection = DesignHelper.GetInternalOwner(templateObject);

            // A template that is not in a collection attached to a policy cannot be cloned,
            // because its rules are looked up through that policy.
            if (collection == null || collection.Policy == null)
                throw new InvalidOperationException(ResHelper.GetString("Err.ObjectForCloneNotOwned"));

            return collection.Policy;
        }

        /// <summary>
        /// Throws an <see cref="InvalidOperationException"/> if the object has not been initialized (the <see cref="TemplateObject"/> hasn't been set).
        /// </summary>
        protected void AssertInitialized()
        {
            // Both fields are checked. Concrete handlers call this before any policy lookup, so an
            // uninitialized handler fails with a clear message instead of a
            // NullReferenceException.
            if (this._templateObject == null || this._templateObjectPolicy == null)
                throw new InvalidOperationException(
                    ResHelper.GetString("Err.CloningHandlerNotInitialized", GetType().FullName));
        }
	}
}

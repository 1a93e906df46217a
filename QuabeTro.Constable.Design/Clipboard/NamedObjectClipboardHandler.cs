using System.Collections;

using QuabeTro.Constable.Model;

using QuabeTro.Design.Clipboard;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a base class for clipboard handlers dealing with <see cref="NamedObjectBase"/> instances.
	/// </summary>
	public abstract class NamedObjectClipboardHandler : ClipboardHandler
	{
		/// <summary>
		/// Performs the removal of item from its collection on the clipboard.
		/// </summary>
		/// <param name="instance">The instance that was inserted to the clipboard as cut.</param>
        public override void CutPerformed(object instance)
		{
			// validate instance
			this.ValidateInstance(instance);

            // remove from the collection
            GetOwningList(DesignHelper.GetInternalOwner((ObjectBase)instance).Policy).Remove(instance);
		}

		/// <summary>
		/// Pastes the given instance (which must be a <see cref="NamedObjectBase"/>) to the given policy.
		/// </summary>
		/// <param name="instance">The instance to paste.</param>
		/// <param name="target">The policy to paste the instance to.</param>
        public override void Paste(object instance, object target)
		{
			// validate parameters
			this.ValidateInstance(instance);
			// The target is checked before anything is removed from the clipboard collection, so a
			// bad target leaves the clipboard item in place.
			this.ValidateTargetPolicy(target);

			// the collection the object is to be pasted to
            NamedObjectCollectionBase pasteTarget = GetOwningList((AuthorizationPolicy)target) as NamedObjectCollectionBase;

            // The cast cannot fail here because ValidateInstance has already required a
            // NamedObjectBase.
            NamedObjectBase namedObject = (NamedObjectBase)instance;

            // remove the to-be-pasted name from the clipboard
			IList cbCollection = DesignHelper.GetInternalOwner(namedObject);

			// A null owner means the instance is not held in any collection, so there is nothing
			// to remove before it is added to the target.
			if (cbCollection != null)
				cbCollection.Remove(namedObject);

			// make sure the name is unique in the target collection
			namedObject.Id = DesignHelper.GenerateUniqueNamedObjectId(pasteTarget, namedObject.Id);

			// paste the name
			((IList)pasteTarget).Add(instance);
		}

		/// <summary>
		/// Validates the pasted instance.
		/// </summary>
		/// <param name="instance"></param>
		protected virtual void ValidateInstance(object instance)
		{
			// The null check must come first, because the type check calls GetType on the
			// instance.
			ValidationHelper.ValidateNotNullArgument(instance, "instance");
			// The check is on the runtime type, so any subclass of NamedObjectBase is accepted;
			// derived handlers can narrow it by overriding.
			ValidationHelper.ValidateRequiredArgumentType(typeof (NamedObjectBase), instance.GetType());
		}

		/// <summary>
		/// Validates the target instance.
		/// </summary>
		protected virtual void ValidateTargetPolicy(object target)
		{
			// The null check must come first, because the type check calls GetType on the target.
			ValidationHelper.ValidateNotNullArgument(target, "target");
			ValidationHelper.ValidateRequiredArgumentType(typeof(AuthorizationPolicy), target.GetType());
		}

        /// <summary>
        /// Returns the list that owns the instances.
        /// </summary>
        /// <param name="policy">The policy to get the list from.</param>
        /// <returns></returns>
        protected abstract IList GetOwningList(AuthorizationPolicy policy);
	}
}

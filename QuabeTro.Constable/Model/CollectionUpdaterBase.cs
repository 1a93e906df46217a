using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// Tells a collection what it may do and who owns it. A standalone collection belongs to no
	/// policy: it holds items owned elsewhere and never changes their owner.
	/// </summary>
	[Serializable]
	public abstract class CollectionUpdaterBase
	{
		private bool _canAdd;
		private bool _canRemove;
		private bool _canClear;
		private bool _isStandalone;

		protected CollectionUpdaterBase(bool canAdd, bool canRemove, bool canClear, bool isStandalone)
		{
			_canAdd = canAdd;
			_canRemove = canRemove;
			_canClear = canClear;
			_isStandalone = isStandalone;
		}

		internal bool CanAdd
		{
			get { return _canAdd; }
		}

		internal bool CanRemove
		{
			get { return _canRemove; }
		}

		internal bool CanClear
		{
			get { return _canClear; }
		}

		internal bool IsStandalone
		{
			get { return _isStandalone; }
		}

		/// <summary>
		/// The policy that owns the collection; null for a standalone one.
		/// </summary>
		internal virtual AuthorizationPolicy Policy
		{
			get { return null; }
		}
	}

	/// <summary>
	/// The updater of a policy's own collections: items added are owned by the collection.
	/// </summary>
	[Serializable]
	internal sealed class PolicyCollectionUpdater : CollectionUpdaterBase
	{
		private AuthorizationPolicy _policy;

		public PolicyCollectionUpdater(AuthorizationPolicy policy) : base(true, true, true, false)
		{
			_policy = policy;
		}

		internal override AuthorizationPolicy Policy
		{
			get { return _policy; }
		}
	}

	/// <summary>
	/// The updater of a read-only result collection, such as the rules that apply now.
	/// </summary>
	[Serializable]
	internal sealed class ReadOnlyStandaloneCollectionUpdater : CollectionUpdaterBase
	{
		public ReadOnlyStandaloneCollectionUpdater() : base(false, false, false, true)
		{
		}
	}
}

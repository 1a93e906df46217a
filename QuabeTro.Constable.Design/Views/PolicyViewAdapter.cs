using System;
using System.Collections;
using System.ComponentModel;
using QuabeTro.ComponentModel;

namespace QuabeTro.Constable.Design.Views
{
	/// <summary>
	/// Base of the views of a policy in the designer's trees. It passes the policy's change
	/// events on with their original senders, so the tree updates as the policy changes, and
	/// stands for the policy itself as the tree's root.
	/// </summary>
	public abstract class PolicyViewAdapter : IChangeEventObserver, IChangeEventSource
	{
		#region Private Fields

		private AuthorizationPolicy _policy;

		#endregion

		#region Events

		public event EventHandler RefreshAllViews;
		public event ChangeEventHandler InstanceChanging;
		public event ChangeEventHandler InstanceChanged;

		#endregion

		#region Constructor

		protected PolicyViewAdapter()
		{
		}

		#endregion

		#region Public Properties

		[Browsable(false)]
		public virtual AuthorizationPolicy Policy
		{
			get
			{
				return _policy;
			}
			set
			{
				if(_policy != null)
				{
					_policy.InstanceChanging -= new ChangeEventHandler(Policy_InstanceChanging);
					_policy.InstanceChanged -= new ChangeEventHandler(Policy_InstanceChanged);
				}

				_policy = value;

				if(_policy != null)
				{
					_policy.InstanceChanging += new ChangeEventHandler(Policy_InstanceChanging);
					_policy.InstanceChanged += new ChangeEventHandler(Policy_InstanceChanged);
				}
				RefreshAdapterCache();
			}
		}

		/// <summary>
		/// The rule collections by default, so the view is repopulated when rules change.
		/// </summary>
		[Browsable(false)]
		public virtual object[] ObservedCollectionChangeSenders
		{
			get
			{
				return (_policy == null) ? null : DesignHelper.GetObjectArray(_policy.ActionRules, _policy.PropertyRules);
			}
		}

		/// <summary>
		/// The policy, which this adapter stands for.
		/// </summary>
		[Browsable(false)]
		public virtual object[] ObservedPropertyChangeSenders
		{
			get
			{
				return (_policy == null) ? null : DesignHelper.GetObjectArray(_policy);
			}
		}

		#endregion

		#region Protected Members

		protected static IEnumerator EmptyEnumerator
		{
			get
			{
				return new object[0].GetEnumerator();
			}
		}

		protected virtual void OnRefreshAllViews()
		{
			if(RefreshAllViews != null)
			{
				RefreshAllViews(this, EventArgs.Empty);
			}
		}

		protected virtual void RefreshAdapterCache()
		{
		}

		#endregion

		#region Event Handlers

		private void Policy_InstanceChanging(object sender, ChangeEventArgs e)
		{
			if(InstanceChanging != null)
			{
				InstanceChanging(sender, e);
			}
		}

		private void Policy_InstanceChanged(object sender, ChangeEventArgs e)
		{
			if(InstanceChanged != null)
			{
				InstanceChanged(sender, e);
			}
		}

		#endregion
	}
}

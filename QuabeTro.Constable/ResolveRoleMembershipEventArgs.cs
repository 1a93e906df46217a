using System;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable
{
	/// <summary>
	/// A handler that knows the answer sets IsResolved and IsRoleMember.
	/// </summary>
	public class ResolveRoleMembershipEventArgs : EventArgs
	{
		private Role _role;
		private bool _isResolved;
		private bool _isRoleMember;

		public ResolveRoleMembershipEventArgs(Role role)
		{
			_role = role;
		}

		public Role Role
		{
			get { return _role; }
		}

		public bool IsResolved
		{
			get { return _isResolved; }
			set { _isResolved = value; }
		}

		public bool IsRoleMember
		{
			get { return _isRoleMember; }
			set { _isRoleMember = value; }
		}
	}
}

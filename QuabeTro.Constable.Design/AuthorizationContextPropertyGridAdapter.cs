using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;

using QuabeTro.Constable.Design.Converters;
using QuabeTro.Constable.Design.Editors;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design
{
	// Public Type

	/// <summary>
	/// The <see cref="AuthorizationContextPropertyGridAdapter"/> class works as a property grid adapter for <see cref="AuthorizationContext"/> object.
	/// </summary>
	/// <remarks>
	/// An instance of this class can be bound to instances of <see cref="PropertyGrid"/> class. Adapter uses <see cref="TypeConverterAttribute"/>,
	/// <see cref="EditorAttribute"/>, <see cref="CategoryAttribute"/> attributes to provide PropertyGrid with original property type editing functionality.
	/// </remarks>
	public sealed class AuthorizationContextPropertyGridAdapter
	{
		#region Private Fields

		private AuthorizationPolicy _policy;
		private StringCollection _roles = new StringCollection();
		
		#endregion

		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorizationContextPropertyGridAdapter"/> class with the authorization policy supplied.
		/// </summary>
		/// <param name="policy">
		/// Authorization policy whose <see cref="AuthorizationContext"/> is to be created and later visualized and edited in PropertyGrid.
		/// </param>
		public AuthorizationContextPropertyGridAdapter(AuthorizationPolicy policy)
		{
			// The policy is required because the constructor subscribes to its event at once.
			ValidationHelper.ValidateNotNullArgument(policy, "policy");
			
			_policy = policy;
			// The subscription is never removed, so the policy keeps this adapter reachable for as
			// long as it lives.
			_policy.ResolveRoleMembership += new ResolveRoleMembershipEventHandler(_policy_ResolveRoleMembership);			
		}
		
		#endregion
	
		#region Public Properties
		
		/// <summary>
		/// Gets or sets the collection of role names that <see cref="AuthorizationPolicy.AuthorizationContext"/> user is member of.
		/// </summary>
		/// <value>
		/// A collection of role names.
		/// </value>
		/// <remarks>
		/// Setting this property will fire the <see cref="AuthorizationPolicy.AuthorizationContextChanged"/> event.
		/// </remarks>

		[Description("The set of roles that the simulated user is member of.")]
		[TypeConverter(typeof(RolesPropertyConverter))]
		[Editor(typeof(RolesPropertyEditor), typeof(UITypeEditor))]
		public StringCollection Roles
		{
			get 
			{
				return _roles;
			}
			set 
			{
				// Null becomes an empty collection so the membership handler can always call
				// Contains.
				if(value == null)
				{
					value = new StringCollection();
				}
				
				_roles = value;
				// Replacing the collection raises the context-changed event; editing the existing
				// collection in place does not.
				_policy.RaiseAuthorizationContextChangedEvent();
			}
		}

		/// <summary>
		/// Gets or sets the desired <see cref="State"/> to resolve <see cref="Policy"/> with.
		/// </summary>
		/// <value>
		/// The desired <see cref="State"/> instance.
		/// </value>
		[TypeConverter(typeof(CurrentStatePropertyConverter))]
		[Description("Sets or returns the current state of the authorization policy.")]
		[Editor(typeof(CurrentStatePropertyEditor), typeof(UITypeEditor))]
		public State CurrentState 
		{
			get 
			{
				return _policy.CurrentState;
			}
			set 
			{
				// Passed straight to the policy; this adapter keeps no copy of the state.
				_policy.CurrentState = value;
			}
		}

		[Browsable(false)]
		public AuthorizationPolicy Policy 
		{
			get 
			{
				return _policy;
			}
		}
		
		#endregion
		
		#region Event Handler
		
		/// <summary>
		/// Called when the <see cref="AuthorizationPolicy"/> resolves whether the simulated user is a member of a role.
		/// </summary>
		/// <param name="sender">
		/// <see cref="AuthorizationPolicy"/> whose <see cref="AuthorizationPolicy.ResolveRoleMembership"/> event has fired the event handler.
		/// </param>
		/// <param name="e">
		/// A <see cref="ResolveRoleMembershipEventArgs"/> that contains the event data.
		/// </param>
		private void _policy_ResolveRoleMembership(object sender, ResolveRoleMembershipEventArgs e)
		{
			// Membership is always answered here, solely from the names in Roles.
			e.IsResolved = true;
			// The role Id is compared against the stored names, case-sensitively as
			// StringCollection.Contains does.
			e.IsRoleMember = _roles.Contains(e.Role.Id);
		}
		
		#endregion
	}
}

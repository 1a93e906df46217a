namespace QuabeTro.Constable
{
	/// <summary>
	/// Answers whether the current user is a member of e.Role.
	/// </summary>
	public delegate void ResolveRoleMembershipEventHandler(object sender, ResolveRoleMembershipEventArgs e);
}

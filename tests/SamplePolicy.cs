using QuabeTro.Constable;
using QuabeTro.Constable.Model;
using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.Tests
{
	/// <summary>
	/// A document policy: Author creates and submits, Reviewer approves; Author edits the title in Draft.
	/// </summary>
	internal sealed class SamplePolicy
	{
		public readonly AuthorizationPolicy Policy = new AuthorizationPolicy("Documents");
		public readonly Role Author = new Role("Author");
		public readonly Role Reviewer = new Role("Reviewer");
		public readonly State New = new State("New");
		public readonly State Draft = new State("Draft");
		public readonly State Approved = new State("Approved");
		public readonly Action Create = new Action("CreateDocument");
		public readonly Action Approve = new Action("Approve");
		public readonly Property Title = new Property("title");
		public readonly ActionRule CreateRule;
		public readonly ActionRule ApproveRule;
		public readonly PropertyRule TitleRule;

		public SamplePolicy()
		{
			Policy.Roles.Add(Author);
			Policy.Roles.Add(Reviewer);
			Policy.States.Add(New);
			Policy.States.Add(Draft);
			Policy.States.Add(Approved);
			Policy.Actions.Add(Create);
			Policy.Actions.Add(Approve);
			Policy.Properties.Add(Title);
			CreateRule = new ActionRule(Create, Author, New, Draft);
			ApproveRule = new ActionRule(Approve, Reviewer, Draft, Approved, false, true);
			TitleRule = new PropertyRule(Title, Author, Draft);
			Policy.ActionRules.Add(CreateRule);
			Policy.ActionRules.Add(ApproveRule);
			Policy.PropertyRules.Add(TitleRule);
		}

		/// <summary>
		/// Makes the current user a member of exactly the given roles, as the designer's simulation does.
		/// </summary>
		public void ActAs(params Role[] roles)
		{
			Policy.ResolveRoleMembership += delegate(object sender, ResolveRoleMembershipEventArgs e)
			{
				e.IsResolved = true;
				e.IsRoleMember = System.Array.IndexOf(roles, e.Role) >= 0;
			};
		}
	}
}

/*
 * Checks the authorization policy model on its own, with no window. It covers which actions and
 * property changes the acting roles may make in the current state, how collections own their items
 * and forward change events, and whether a binary round trip keeps the object graph and its events
 * wired. Each test builds its own SamplePolicy, and either ActAs or the thread principal decides
 * who is acting.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Threading;
using QuabeTro.ComponentModel;
using QuabeTro.Constable;
using QuabeTro.Constable.Model;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// Rule evaluation, ownership and change events of the engine, as the designer and the web pages use it.
	/// </summary>
	public class PolicyEngineTests
	{
		[Fact]
		public void RulesApplyToMembersOfTheirRoleInTheCurrentState()
		{
			SamplePolicy sample = new SamplePolicy();
			sample.ActAs(sample.Author);
			// With no current state, no action is executable, even for a role that has a rule.
			// Setting New enables Create whether it is looked up by object or by id, while an
			// unknown id just returns false.
			Assert.False(sample.Policy.IsActionExecutable(sample.Create));
			sample.Policy.CurrentState = sample.New;
			Assert.True(sample.Policy.IsActionExecutable(sample.Create));
			Assert.True(sample.Policy.IsActionExecutable("CreateDocument"));
			Assert.False(sample.Policy.IsActionExecutable("Unknown"));
			Assert.False(sample.Policy.IsPropertyChangeable(sample.Title));

			int contextChanges = 0;
			sample.Policy.AuthorizationContextChanged += delegate { contextChanges++; };
			// Executing Create moves the policy to the rule's target state, Draft, and raises
			// AuthorizationContextChanged exactly once.
			sample.Policy.ExecuteAction(sample.Create);
			Assert.Same(sample.Draft, sample.Policy.CurrentState);
			Assert.Equal(1, contextChanges);
			Assert.True(sample.Policy.IsPropertyChangeable(sample.Title));
			Assert.False(sample.Policy.IsActionExecutable(sample.Approve));
			// Approve is not granted to Author in Draft, so ExecuteAction throws instead of
			// returning false.
			Assert.Throws<InvalidOperationException>(() => sample.Policy.ExecuteAction(sample.Approve));

			// A disabled rule no longer grants the change.
			sample.TitleRule.IsEnabled = false;
			Assert.False(sample.Policy.IsPropertyChangeable(sample.Title));
		}

		[Fact]
		public void UnresolvedRolesFallBackToTheThreadPrincipal()
		{
			SamplePolicy sample = new SamplePolicy();
			// No ActAs call here, so the roles come from the thread principal, which finally
			// restores for later tests.
			sample.Policy.CurrentState = sample.Draft;
			IPrincipal saved = Thread.CurrentPrincipal;
			try
			{
				Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("rita"), new string[] { "Reviewer" });
				Assert.True(sample.Policy.IsActionExecutable(sample.Approve));
				// A Reviewer may approve in Draft, but the title rule does not extend to that
				// role.
				Assert.False(sample.Policy.IsPropertyChangeable(sample.Title));
			}
			finally
			{
				Thread.CurrentPrincipal = saved;
			}
		}

		[Fact]
		public void DefinedRulesFollowTheVisibleAndEnabledOptions()
		{
			SamplePolicy sample = new SamplePolicy();
			sample.ActAs(sample.Author, sample.Reviewer);
			sample.Policy.CurrentState = sample.Draft;
			// Only the Loose-with-Enabled filter returns the disabled ApproveRule. The returned
			// collection is read-only, and taking part in it does not change the rule's owner.
			sample.ApproveRule.IsEnabled = false;

			Assert.Empty(sample.Policy.GetDefinedActionRules(VisibleOption.Loose, EnabledOption.TrueOnly));
			Assert.Empty(sample.Policy.GetDefinedActionRules(VisibleOption.Visible, EnabledOption.Enabled));
			ActionRuleCollection rules = sample.Policy.GetDefinedActionRules(VisibleOption.Loose, EnabledOption.Enabled);
			Assert.Same(sample.ApproveRule, Assert.Single(rules));
			Assert.Same(sample.Policy.ActionRules, sample.ApproveRule.Owner);
			Assert.Throws<NotSupportedException>(() => rules.Add(sample.CreateRule));
			Assert.Single(sample.Policy.GetDefinedPropertyRules(VisibleOption.Visible, EnabledOption.TrueOnly));
		}

		[Fact]
		public void CollectionsOwnTheirItemsAndRelayChangesWithTheOriginalSender()
		{
			SamplePolicy sample = new SamplePolicy();
			// Each item's Owner is its collection, and the collection's Policy leads back to the
			// policy.
			Assert.Same(sample.Policy, sample.Author.Owner.Policy);

			object sender = null;
			ChangeEventArgs args = null;
			sample.Policy.InstanceChanged += delegate(object s, ChangeEventArgs e) { sender = s; args = e; };
			// The policy relays a rule's property change with the rule itself as sender and the
			// property's name in the arguments.
			sample.CreateRule.TargetState = sample.Approved;
			Assert.Same(sample.CreateRule, sender);
			Assert.Equal("TargetState", ((PropertyChangeEventArgs)args).PropertyName);

			// Removal clears Owner and is reported as ItemRemoved, and renaming the removed role
			// afterwards must not make the role the sender.
			sample.Policy.Roles.Remove(sample.Reviewer);
			Assert.Null(sample.Reviewer.Owner);
			Assert.Equal(CollectionChangeType.ItemRemoved, ((CollectionChangeEventArgs)args).ChangeType);
			sample.Reviewer.Name = "Changed";
			Assert.Same(sample.Policy.Roles, sender);

			// Clearing States releases every state, but action rules that refer to them stay in
			// place.
			sample.Policy.States.Clear();
			Assert.Null(sample.New.Owner);
			Assert.Same(sample.CreateRule, sample.Policy.ActionRules[0]);

			bool changedOnContext = false;
			// Changing CurrentState is a context change, not an instance change, so
			// InstanceChanged must stay silent.
			sample.Policy.InstanceChanged += delegate { changedOnContext = true; };
			sample.Policy.CurrentState = sample.Draft;
			Assert.False(changedOnContext);
		}

		[Fact]
		public void BinaryCopyKeepsTheGraphAndItsEvents()
		{
			SamplePolicy sample = new SamplePolicy();
			sample.Policy.CurrentState = sample.Draft;
			AuthorizationPolicy copy;
			using (MemoryStream stream = new MemoryStream())
			{
				// Separate formatters write and read. Within the copy, references must resolve to
				// the copy's own objects, and a rule change must still reach the copy's
				// InstanceChanged with the rule as sender.
				new BinaryFormatter().Serialize(stream, sample.Policy);
				stream.Position = 0;
				copy = (AuthorizationPolicy)new BinaryFormatter().Deserialize(stream);
			}
			ActionRule rule = copy.ActionRules[1];
			Assert.Same(copy.Actions["Approve"], rule.Action);
			Assert.Same(copy.States["Draft"], copy.CurrentState);
			Assert.Same(copy, rule.Owner.Policy);

			object sender = null;
			copy.InstanceChanged += delegate(object s, ChangeEventArgs e) { sender = s; };
			rule.IsVisible = true;
			Assert.Same(rule, sender);
		}
	}
}

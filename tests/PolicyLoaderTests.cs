/*
 * Saves a sample policy to a .caze file, loads it back and checks it, and also checks how loading
 * treats a rule type that cannot be resolved. The second test edits the saved text so one rule
 * names an unknown type. It then loads with no resolver, and again with a resolver that cancels,
 * and inspects the context that resolver was given. AuthorizationPolicyLoader.TypeResolver is
 * static, so the test sets it back to null in finally.
 */
using System;
using System.IO;
using QuabeTro.Constable;
using QuabeTro.Constable.Model;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The .caze file: a round trip, and types that cannot be loaded.
	/// </summary>
	public class PolicyLoaderTests : IDisposable
	{
		/// <summary>
		/// The file is unique to each test instance. File.Delete in Dispose does not throw if the
		/// file was never written.
		/// </summary>
		private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".caze");

		public void Dispose()
		{
			File.Delete(_file);
		}

		[Fact]
		public void SavedPolicyLoadsBackWithItsObjectsReferencesAndProperties()
		{
			SamplePolicy sample = new SamplePolicy();
			// These edits are made before the save and must all come back after the load.
			sample.Approve.Name = "Approve it";
			sample.Approve.Description = "Accepts the document.";
			sample.TitleRule.IsEnabled = false;
			AuthorizationPolicyLoader.SaveToFile(sample.Policy, _file);

			AuthorizationPolicy policy = AuthorizationPolicyLoader.LoadFromFile(_file);
			Assert.Equal("Documents", policy.Id);
			Assert.Equal(new[] { "Author", "Reviewer" }, new[] { policy.Roles[0].Id, policy.Roles[1].Id });
			Assert.Equal(3, policy.States.Count);
			Assert.Equal("Approve it", policy.Actions[1].Name);
			Assert.Equal("Accepts the document.", policy.Actions[1].Description);
			// The action was built with the id "CreateDocument" and never given a name, so after
			// loading its Name follows its Id.
			policy.Actions[0].Id = "Create";
			Assert.Equal("Create", policy.Actions[0].Name);
			ActionRule approve = policy.ActionRules[1];
			Assert.Same(policy.Actions[1], approve.Action);
			Assert.Same(policy.Roles[1], approve.Role);
			Assert.Same(policy.States["Draft"], approve.State);
			Assert.Same(policy.States["Approved"], approve.TargetState);
			// ApproveRule was built with false and true as its last two arguments, and the false
			// must survive the round trip as IsVisible.
			Assert.False(approve.IsVisible);
			Assert.False(policy.PropertyRules[0].IsEnabled);
			Assert.Same(policy.Properties[0], policy.PropertyRules[0].Property);
			// The owner of a loaded rule is the collection that holds it, not the policy.
			Assert.Same(policy.PropertyRules, policy.PropertyRules[0].Owner);
		}

		/// <summary>
		/// CreateInstance returns null, and the test shows that the loader then calls
		/// CreateFallbackInstance. That method keeps the context for the later assertions and
		/// cancels.
		/// </summary>
		private sealed class Resolver : IPolicyLoaderTypeResolver
		{
			public IPolicyLoaderContext Context;

			public object CreateInstance(IPolicyLoaderContext context)
			{
				return null;
			}

			public object CreateFallbackInstance(IPolicyLoaderContext context)
			{
				Context = context;
				throw new OperationCanceledException("cancelled");
			}
		}

		[Fact]
		public void UnloadableTypeGoesToTheResolverOrFailsWithoutOne()
		{
			SamplePolicy sample = new SamplePolicy();
			AuthorizationPolicyLoader.SaveToFile(sample.Policy, _file);
			// The search text includes Action="Approve", so only the approve rule is rewritten and
			// the create rule keeps the stock type.
			File.WriteAllText(_file, File.ReadAllText(_file).Replace(
				"QuabeTro.Constable.Model.ActionRule, QuabeTro.Constable\" Action=\"Approve\"",
				"Custom.ReviewRule, Custom.Rules\" Action=\"Approve\" Limit=\"5\""));

			Exception error = Record.Exception(() => AuthorizationPolicyLoader.LoadFromFile(_file));
			Assert.Contains("Custom.ReviewRule", error.Message);

			Resolver resolver = new Resolver();
			AuthorizationPolicyLoader.TypeResolver = resolver;
			try
			{
				// The exception thrown by the resolver leaves LoadFromFile unchanged, message
				// included.
				Exception ex = Assert.Throws<OperationCanceledException>(() => AuthorizationPolicyLoader.LoadFromFile(_file));
				Assert.Equal("cancelled", ex.Message);
			}
			finally
			{
				AuthorizationPolicyLoader.TypeResolver = null;
			}
			IPolicyLoaderContext context = resolver.Context;
			Assert.Equal("Custom.ReviewRule", context.TypeName);
			Assert.Equal("Custom.Rules", context.AssemblyName);
			Assert.Equal(typeof(ActionRule), context.BaseType);
			// These are ActionRule's constructor parameters in order: action, role, current state
			// and target state.
			Assert.Equal(new[] { typeof(QuabeTro.Constable.Model.Action), typeof(Role), typeof(State), typeof(State) }, context.ConstructorArgumentTypes);
			Assert.Equal("Approve", ((NamedObjectBase)context.ConstructorArgumentValues[0]).Id);
			Assert.Equal("Approved", ((State)context.ConstructorArgumentValues[3]).Id);
			// The Limit attribute reaches the resolver under the key "limit", as its raw string.
			Assert.Equal("5", context.PropertyValues["limit"]);
			// The context carries an exception of the same type as the one thrown when there is no
			// resolver.
			Assert.Equal(error.GetType(), context.Exception.GetType());
		}
	}
}

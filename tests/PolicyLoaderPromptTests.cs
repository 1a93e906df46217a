/*
 * Checks what loading a policy does when a rule's type is in an assembly it cannot find, by
 * answering the assembly prompt from an Application.Idle handler while FilePolicyStore.Load is
 * running. Each test writes a sample policy whose action rules name a custom type, and may compile
 * that type into its own temporary folder. It then opens the file and checks the number of
 * prompts, the clean flag and the rules that come back. The Idle handler and the assertions share
 * the _prompts counter, so a test that opens twice resets it between opens. Every test runs on the
 * UI thread through UiThread.Run.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using QuabeTro.Constable;
using QuabeTro.Constable.Design.Fallback;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Persistence;
using QuabeTro.Constable.Model;
using QuabeTro.Design;
using QuabeTro.Design.Persistence;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// Opening a policy whose custom rule type is in an assembly the designer cannot find, with
	/// the assembly prompt answered as a user would.
	/// </summary>
	public class PolicyLoaderPromptTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder. Dispose
		/// deletes it recursively, together with the policy file and any compiled DLL in it.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private int _prompts;

		public PolicyLoaderPromptTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// A policy file whose two action rules are of the custom type in the named assembly.
		/// </summary>
		private string WriteCustomPolicy(string assemblyName)
		{
			// The name is fixed, so a second write in the same test overwrites the first file.
			string file = Path.Combine(_folder, "Custom.caze");
			AuthorizationPolicyLoader.SaveToFile(new SamplePolicy().Policy, file);
			// Replace changes every occurrence, so both SamplePolicy action rules get the custom
			// type and a Limit attribute of 5. The trailing quote in the search text keeps the
			// match to a complete type reference.
			File.WriteAllText(file, File.ReadAllText(file).Replace("QuabeTro.Constable.Model.ActionRule, QuabeTro.Constable\"",
				"Custom.ReviewRule, " + assemblyName + "\" Limit=\"5\""));
			return file;
		}

		/// <summary>
		/// Builds the custom rule assembly in the test folder, away from the program.
		/// </summary>
		private string CompileCustomRules(string assemblyName)
		{
			// The output file takes its name from assemblyName, so the compiled assembly's simple
			// name matches the name written into the policy.
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll",
				typeof(ActionRule).Assembly.Location, typeof(QuabeTro.ComponentModel.IChangeEventSource).Assembly.Location },
				Path.Combine(_folder, assemblyName + ".dll"));
			// The source declares ActionRule's four-argument constructor and an int Limit
			// property, which receives the Limit="5" attribute from the rewritten file.
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"namespace Custom { [System.Serializable] public class ReviewRule : QuabeTro.Constable.Model.ActionRule {"
				+ " public ReviewRule(QuabeTro.Constable.Model.Action a, QuabeTro.Constable.Model.Role r, QuabeTro.Constable.Model.State s, QuabeTro.Constable.Model.State t) : base(a, r, s, t) { }"
				+ " private int _limit; public int Limit { get { return _limit; } set { _limit = value; } } } }");
			// If the source does not build, the test fails here and shows the compiler errors.
			Assert.Empty(results.Errors);
			return parameters.OutputAssembly;
		}

		/// <summary>
		/// Opens the file as File > Open does, answering each assembly prompt with the given command.
		/// </summary>
		private AuthorizationPolicy Open(string file, string command, string assemblyPath, ref bool clean)
		{
			// The handler looks for a visible AssemblyFileSelectorForm that has no result yet,
			// fills in the path, ticks apply-to-all and calls the named private handler with null
			// arguments. Because of the DialogResult check, a dialog that is already answered is
			// skipped if Idle fires again before it closes.
			EventHandler answer = delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					AssemblyFileSelectorForm selector = form as AssemblyFileSelectorForm;
					if (selector != null && selector.Visible && selector.DialogResult == DialogResult.None)
					{
						_prompts++;
						selector.AssemblyPath = assemblyPath;
						// With apply-to-all ticked, one answer covers both rewritten rules, which
						// is why the located test expects exactly one prompt.
						DesignerTests.Field<CheckBox>(selector, "_applyToAll").Checked = true;
						typeof(AssemblyFileSelectorForm).GetMethod(command, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(selector, new object[] { null, null });
						return;
					}
				}
			};
			// The handler is attached only while Load runs. The finally block removes it even when
			// Load throws, so it cannot answer prompts in later tests.
			Application.Idle += answer;
			try
			{
				return (AuthorizationPolicy)new FilePolicyStore().Load(new FileMoniker(file), ref clean);
			}
			finally
			{
				Application.Idle -= answer;
			}
		}

		[Fact]
		public void LocatedAssemblyLoadsTheCustomRulesAskingOnce()
		{
			UiThread.Run(delegate
			{
				string file = WriteCustomPolicy("Custom.Located");
				bool clean = true;
				// The assembly is compiled before Open runs, because the argument is evaluated
				// first. The OK handler then points the loader at the compiled file.
				AuthorizationPolicy policy = Open(file, "_cmdOk_Executed", CompileCustomRules("Custom.Located"), ref clean);
				Assert.True(clean);
				Assert.Equal(1, _prompts);
				// Index 1 is SamplePolicy's approve rule, so its target state must be the loaded
				// Approved state.
				Assert.Equal("Custom.ReviewRule", policy.ActionRules[1].GetType().FullName);
				Assert.Equal(5, policy.ActionRules[1].GetType().GetProperty("Limit").GetValue(policy.ActionRules[1], null));
				Assert.Same(policy.States["Approved"], policy.ActionRules[1].TargetState);
			});
		}

		[Fact]
		public void FallbackKeepsTheOriginalTypeThroughSaveAndOpen()
		{
			UiThread.Run(delegate
			{
				string file = WriteCustomPolicy("Custom.Missing");
				bool clean = true;
				// With Fallback chosen and no path, the loader keeps the rule as a
				// FallbackActionRule, and the expected result is clean set to false.
				AuthorizationPolicy policy = Open(file, "_cmdFallback_Executed", null, ref clean);
				Assert.False(clean);
				FallbackActionRule rule = Assert.IsType<FallbackActionRule>(policy.ActionRules[1]);
				Assert.Equal("Custom.ReviewRule, Custom.Missing", ((IFallbackPropertyOwner)rule).GetPropertyValue("OriginalType"));
				Assert.Equal("5", ((IFallbackPropertyOwner)rule).GetPropertyValue("Limit"));
				// Attributes the fallback could not bind stay as read-only strings, so "5" is text
				// here and not an int.
				Assert.True(((IFallbackPropertyOwner)rule).IsPropertyReadOnly("Limit"));

				AuthorizationPolicyLoader.SaveToFile(policy, file);
				clean = true;
				_prompts = 0;
				// The fallback rule is saved and reopened with Cancel as the answer. Zero prompts
				// shows that the saved fallback loads without asking, while OriginalType still
				// names the custom type and the role reference still resolves.
				policy = Open(file, "_cmdCancel_Executed", null, ref clean);
				Assert.Equal(0, _prompts);
				rule = Assert.IsType<FallbackActionRule>(policy.ActionRules[1]);
				Assert.Equal("Custom.ReviewRule, Custom.Missing", ((IFallbackPropertyOwner)rule).GetPropertyValue("OriginalType"));
				Assert.Same(policy.Roles["Reviewer"], rule.Role);
			});
		}

		[Fact]
		public void CancelLoadsNothing()
		{
			UiThread.Run(delegate
			{
				bool clean = true;
				// With Cancel and nothing else to fall back on, Load throws UserCancelledException
				// after exactly one prompt.
				Assert.Throws<UserCancelledException>(() => Open(WriteCustomPolicy("Custom.Missing"), "_cmdCancel_Executed", null, ref clean));
				Assert.Equal(1, _prompts);
			});
		}
	}
}

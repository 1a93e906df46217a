/*
 * Drives the designer's main window as the shell starts it. The first window comes from the
 * application context and stays open for the whole run. Each test opens further windows, which
 * Dispose closes again. Field reads private members by reflection so tests can reach commands and
 * controls the form does not expose. StartDesigner, CloseDesigners and Field are shared with the
 * Model tab tests, and the shared Designer collection keeps the two classes from running at the
 * same time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuabeTro.Constable;
using QuabeTro.Constable.Design;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Persistence;
using QuabeTro.Design.Persistence;
using QuabeTro.Windows.Forms.CommandManagement;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The designer's main window as the shell starts it.
	/// </summary>
	[Collection("Designer")]
	public class DesignerTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own temporary .caze path. Dispose deletes it, and
		/// File.Delete does nothing if the file was never written.
		/// </summary>
		private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".caze");

		/// <summary>
		/// A private field of the object, such as a form's command.
		/// </summary>
		internal static T Field<T>(object instance, string name)
		{
			// Only fields declared on the object's own runtime type are found this way. An unknown
			// name yields null from GetField, so the call throws NullReferenceException.
			return (T)instance.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance);
		}

		/// <summary>
		/// Static, so the first window outlives each test instance and is created only once per
		/// run.
		/// </summary>
		private static PolicyDesignForm _first;

		/// <summary>
		/// The window the shell's application context opens, with its splash. It stays open: closing
		/// the last window ends the window thread.
		/// </summary>
		internal static PolicyDesignForm FirstDesigner
		{
			get
			{
				if (_first == null)
				{
					// The context's constructor opens the window itself. This branch runs before
					// any other designer window exists, so index 0 is that window. The pump gives
					// its start-up and splash time to run.
					new PolicyDesignApplicationContext();
					_first = PolicyDesignForm.GetActiveForms()[0];
					DesignFrameworkTests.Pump(1500);
				}
				return _first;
			}
		}

		/// <summary>
		/// Opens another main window, as Window > New Window does, once its start-up has run.
		/// </summary>
		internal static PolicyDesignForm StartDesigner()
		{
			// Touching FirstDesigner first ensures the application context exists before any extra
			// window.
			Assert.NotNull(FirstDesigner);
			PolicyDesignForm form = new PolicyDesignForm();
			form.Show();
			// One second of pumping lets queued start-up work finish before the caller uses the
			// window.
			DesignFrameworkTests.Pump(1000);
			return form;
		}

		/// <summary>
		/// Closes every main window but the first, discarding changes.
		/// </summary>
		internal static void CloseDesigners()
		{
			foreach (PolicyDesignForm form in PolicyDesignForm.GetActiveForms())
			{
				if (form != _first)
				{
					// MarkClean comes first so closing does not stop on an unsaved-changes prompt,
					// which would block the window thread until UiThread.Run times out.
					form.PolicyDocument.MarkClean();
					form.Close();
				}
			}
		}

		public void Dispose()
		{
			UiThread.Run(delegate
			{
				CloseDesigners();
				File.Delete(_file);
			});
		}

		[Fact]
		public void StartShowsTheModelAndSimulationTabsAndTheStatisticsExtension()
		{
			UiThread.Run(delegate
			{
				PolicyDesignForm form = FirstDesigner;
				TabControl tabs = Field<TabControl>(form, "_tabs");
				Assert.Equal(new[] { "Model", "Simulation" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text });
				Assert.NotNull(form.PolicyDocument.Policy);
				bool statistics = false;
				// Scans the View host menu for the item the statistics extension adds; any match
				// sets the flag.
				foreach (MenuItem item in form.GetHostMenu(PolicyDesignHostMenuItem.View).MenuItems)
				{
					statistics |= item.Text == "Policy &Statistics";
				}
				Assert.True(statistics);
				// The splash closes at once when asked to with no delay.
				typeof(PolicyDesignForm).Assembly.GetType("QuabeTro.Constable.Design.Forms.SplashForm").GetMethod("ScheduleStop").Invoke(null, new object[] { 0 });
				DesignFrameworkTests.Pump(100);
			});
		}

		[Fact]
		public void SavedPolicyOpensAgainAndJoinsTheRecentFileList()
		{
			UiThread.Run(delegate
			{
				PolicyDesignForm form = StartDesigner();
				SamplePolicy sample = new SamplePolicy();
				form.PolicyDocument = new PolicyDocument(new FilePolicyStore(), sample.Policy, new FileMoniker(_file));
				// Marking the document dirty gives Save something to write; IsDirty being false
				// afterwards shows that the save completed.
				form.PolicyDocument.MarkDirty();
				Field<Command>(form, "_fileSave").Execute();
				Assert.False(form.PolicyDocument.IsDirty);
				// The first window gets a fresh document, and the file is opened in a second
				// window. NotSame then proves the policy was read back from disk rather than
				// shared in memory.
				form.PolicyDocument = new PolicyDocument(new FilePolicyStore());

				PolicyDesignForm other = StartDesigner();
				other.OpenPolicyFile(_file);
				AuthorizationPolicy policy = other.PolicyDocument.Policy;
				Assert.NotSame(sample.Policy, policy);
				Assert.Equal(2, policy.ActionRules.Count);
				// The rule's target state must be the very object in the loaded policy's States,
				// not a separate copy.
				Assert.Same(policy.States["Approved"], policy.ActionRules[1].TargetState);

				RecentPolicyDocumentList recent = RecentPolicyDocumentList.Instance;
				recent.Save();
				// Save writes the list, and nulling the private _entries field makes GetSortedList
				// rebuild it, so the entry is expected to survive saving and reloading.
				typeof(RecentPolicyDocumentList).GetField("_entries", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(recent, null);
				Assert.Contains(recent.GetSortedList(), entry => entry.PersistentMoniker.Equals(new FileMoniker(_file))
					&& entry.PersistentStore.Equals(new FilePolicyStore()));
				// Clear leaves the shared recent list empty for later runs.
				recent.Clear();
				Assert.Empty(recent.GetSortedList());
			});
		}

		[Fact]
		public void NewWindowOpensAnotherMainWindowWithADefaultPolicy()
		{
			UiThread.Run(delegate
			{
				PolicyDesignForm form = StartDesigner();
				form.PolicyDocument = new PolicyDocument(new FilePolicyStore(), new SamplePolicy().Policy);
				// The count is taken before New Window runs, so the new window is expected at
				// index count, the end of GetActiveForms.
				int count = PolicyDesignForm.GetActiveForms().Length;
				Field<Command>(form, "_windowNewWindow").Execute();
				DesignFrameworkTests.Pump(1000);
				PolicyDesignForm[] forms = PolicyDesignForm.GetActiveForms();
				Assert.Equal(count + 1, forms.Length);
				// A newly opened window starts with a default policy that has no action rules.
				Assert.Empty(forms[count].PolicyDocument.Policy.ActionRules);
			});
		}
	}
}

/*
 * Tests pieces of the design framework one at a time: file monikers, a form whose layout is
 * restored, a keyboard-driven checked list, type discovery in an assembly that only partly loads,
 * and the instance tree view. Tests that show a window run on the single window thread through
 * UiThread.Run. Pump lets timer-driven work, such as delayed selection events, happen before the
 * assertions run. The designer and Model tab tests also call Pump to wait out start-up work.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using QuabeTro.Design.Controls;
using QuabeTro.Design.Persistence;
using QuabeTro.Windows.Forms;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The design framework (QuabeTro) as the designer uses it.
	/// </summary>
	public class DesignFrameworkTests
	{
		/// <summary>
		/// Pumps window messages for the given time, so timers fire.
		/// </summary>
		internal static void Pump(int milliseconds)
		{
			// The loop runs on elapsed time, not a count: Pump(400) dispatches messages about
			// every 10 ms until at least 400 ms have passed, and the sleep keeps it from spinning
			// between batches.
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				// DoEvents dispatches pending messages, timer ticks included, so Windows Forms
				// timers on this thread can fire while the test waits.
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void FileMonikersOfOneFileAreEqualAndShowTheShortPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "policies", "deep", "Sample.caze");
			FileMoniker moniker = new FileMoniker(path);
			// This path differs from the first only by "." and ".." segments and by the case of
			// the file name. Equality and equal hash codes are both expected, so any change to how
			// paths are compared must keep Equals and GetHashCode in step.
			FileMoniker other = new FileMoniker(Path.Combine(Path.GetTempPath(), "policies", ".", "deep", "..", "deep", "SAMPLE.caze"));
			Assert.True(moniker.Equals(other));
			Assert.Equal(moniker.GetHashCode(), other.GetHashCode());
			Assert.False(moniker.Equals(new FileMoniker(path + ".bak")));
			// A moniker built with no path reports IsEmpty.
			Assert.True(new FileMoniker().IsEmpty);
			Assert.False(moniker.IsEmpty);

			// The full path is 1 + 80 + 12 = 93 characters. The display name must fit in 60
			// characters and still end with the file name, so the shortening must drop characters
			// before the file name.
			FileMoniker longPath = new FileMoniker("/" + new string('d', 80) + "/Sample.caze");
			Assert.EndsWith("Sample.caze", longPath.DisplayName);
			Assert.True(longPath.DisplayName.Length <= 60);
		}

		/// <summary>
		/// SetRestoreLayout is called between BeginInit and EndInit, as designer code does. Both
		/// forms in the test below get this same Name, and the second is expected to come back with
		/// the first one's size.
		/// </summary>
		private static Form CreateRestoredForm()
		{
			Form form = new Form();
			form.Name = "RestoredForm";
			ControlLayoutRestorer layout = new ControlLayoutRestorer(new System.ComponentModel.Container());
			layout.BeginInit();
			layout.SetRestoreLayout(form, true);
			layout.EndInit();
			return form;
		}

		[Fact]
		public void RestoredFormComesBackWithTheSizeItClosedWith()
		{
			UiThread.Run(delegate
			{
				using (Form form = CreateRestoredForm())
				{
					form.Show();
					// The size is changed after Show and before Close, so the size at closing is
					// what must be stored.
					form.Size = new Size(417, 333);
					form.Close();
				}
				using (Form form = CreateRestoredForm())
				{
					// The second form is never shown, so the stored size and the Manual start
					// position must already be in place when CreateRestoredForm returns.
					Assert.Equal(new Size(417, 333), form.Size);
					Assert.Equal(FormStartPosition.Manual, form.StartPosition);
				}
			});
		}

		[Fact]
		public void EnterThatAListLeavesUnhandledReachesTheFormsAcceptButton()
		{
			UiThread.Run(delegate
			{
				using (Form form = new Form())
				{
					Button ok = new Button();
					int clicks = 0;
					ok.Click += delegate { clicks++; };
					KeyboardDrivenCheckedListBox list = new KeyboardDrivenCheckedListBox();
					// The handler leaves Handled false, so the list should pass Enter on to the
					// form.
					list.EnterPressed += delegate(object sender, KeyEventArgs e) { e.Handled = false; };
					form.Controls.Add(ok);
					form.Controls.Add(list);
					form.AcceptButton = ok;
					form.Show();
					// ProcessDialogKey is protected, so it is invoked by reflection. Exactly one
					// click shows that Enter reached the accept button once.
					typeof(KeyboardDrivenCheckedListBox).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.Invoke(list, new object[] { Keys.Enter });
					Assert.Equal(1, clicks);
				}
			});
		}

		[Fact]
		public void TypesAreFoundInAnAssemblyOneOfWhoseTypesCannotLoad()
		{
			// A new folder for each run keeps these compiled assemblies apart from those of
			// earlier runs.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll" }, Path.Combine(folder, "Missing.dll"));
			Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "public class Missing { }").Errors);
			parameters = new CompilerParameters(new string[] { "System.dll", parameters.OutputAssembly }, Path.Combine(folder, "Partly.dll"));
			Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"public class Broken : Missing { } public class Whole : System.Collections.ArrayList { }").Errors);
			// Missing.dll was needed only to compile Partly.dll. Deleting it leaves Broken with a
			// base type that cannot load, while Whole is unaffected.
			File.Delete(Path.Combine(folder, "Missing.dll"));
			Assembly partly = Assembly.LoadFrom(parameters.OutputAssembly);

			// The assembly filter accepts only Partly.dll. Broken must be skipped without failing
			// the whole search, leaving Whole as the only public creatable type that derives from
			// ArrayList.
			Type[] types = QuabeTro.Design.Context.GetAvailableTypes(typeof(ArrayList),
				delegate(Assembly assembly, Type baseType) { return assembly == partly; }, QuabeTro.Design.Context.IsPublicCreatableTypeFilter);
			Assert.Equal(new[] { "Whole" }, Array.ConvertAll(types, delegate(Type type) { return type.Name; }));
			Directory.Delete(folder, true);
		}

		[Fact]
		public void InstanceViewShowsExpandableCollectionsAndRaisesOneSelectionChangedPerBurst()
		{
			UiThread.Run(delegate
			{
				SamplePolicy sample = new SamplePolicy();
				using (Form form = new Form())
				{
					InstanceView view = new InstanceView();
					form.Controls.Add(view);
					form.Show();
					view.RootInstance = sample.Policy;
					// The expected count depends on the contents of SamplePolicy, so changing that
					// sample changes this number.
					Assert.Equal(1 + 6 + 11, view.GetTotalEntriesCount());

					int changes = 0;
					view.SelectionChanged += delegate { changes++; };
					// Three selections set back to back form one burst. Pumping for 400 ms lets
					// any delayed notification fire; exactly one SelectionChanged is expected, and
					// the last selection is kept.
					view.SelectedInstance = sample.Author;
					view.SelectedInstance = sample.Draft;
					view.SelectedInstance = sample.ApproveRule;
					Pump(400);
					Assert.Equal(1, changes);
					Assert.Same(sample.ApproveRule, view.SelectedInstance);
				}
			});
		}
	}
}

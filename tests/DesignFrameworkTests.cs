using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuabeTro.Design.Controls;
using QuabeTro.Design.Persistence;
using QuabeTro.Windows.Forms;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The design framework (006) as the designer uses it.
	/// </summary>
	public class DesignFrameworkTests
	{
		/// <summary>
		/// Pumps window messages for the given time, so timers fire.
		/// </summary>
		internal static void Pump(int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void FileMonikersOfOneFileAreEqualAndShowTheShortPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "policies", "deep", "Sample.caze");
			FileMoniker moniker = new FileMoniker(path);
			FileMoniker other = new FileMoniker(Path.Combine(Path.GetTempPath(), "policies", ".", "deep", "..", "deep", "SAMPLE.caze"));
			Assert.True(moniker.Equals(other));
			Assert.Equal(moniker.GetHashCode(), other.GetHashCode());
			Assert.False(moniker.Equals(new FileMoniker(path + ".bak")));
			Assert.True(new FileMoniker().IsEmpty);
			Assert.False(moniker.IsEmpty);

			FileMoniker longPath = new FileMoniker("/" + new string('d', 80) + "/Sample.caze");
			Assert.EndsWith("Sample.caze", longPath.DisplayName);
			Assert.True(longPath.DisplayName.Length <= 60);
		}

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
					form.Size = new Size(417, 333);
					form.Close();
				}
				using (Form form = CreateRestoredForm())
				{
					Assert.Equal(new Size(417, 333), form.Size);
					Assert.Equal(FormStartPosition.Manual, form.StartPosition);
				}
			});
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
					Assert.Equal(1 + 6 + 11, view.GetTotalEntriesCount());

					int changes = 0;
					view.SelectionChanged += delegate { changes++; };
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

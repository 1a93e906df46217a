/*
 * Roots an UndoEngine on a sample policy so that changes to its collections and objects are
 * recorded, then checks undo, redo, their labels and grouping. NextChangeLabel names the next
 * recorded change. A group from BeginUndoGroup becomes a single undo item when it is committed,
 * and is rolled back when it is disposed without Commit.
 */
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Model;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The undo engine rooted on a policy, as the designer's document roots it.
	/// </summary>
	public class UndoEngineTests
	{
		[Fact]
		public void UndoesAndRedoesPropertyChangesAndAddsWithTheirLabels()
		{
			SamplePolicy sample = new SamplePolicy();
			UndoEngine engine = new UndoEngine();
			engine.RootInstance = sample.Policy;
			int undone = 0;
			engine.UndoComplete += delegate { undone++; };

			// The label is used by the next change only: the add gets "New Role" and the rename
			// after it gets an empty label, so UndoLabel starts out empty.
			engine.NextChangeLabel = "New Role";
			Role role = new Role("Editor");
			sample.Policy.Roles.Add(role);
			sample.Author.Name = "Writer";
			Assert.Equal(string.Empty, engine.UndoLabel);

			engine.Undo();
			Assert.Equal("Author", sample.Author.Name);
			Assert.Equal("New Role", engine.UndoLabel);
			engine.Undo();
			Assert.False(sample.Policy.Roles.Contains(role));
			// Undoing the add detaches the role, so its Owner goes back to null.
			Assert.Null(role.Owner);
			// UndoComplete fired once for each of the two Undo calls.
			Assert.Equal(2, undone);
			Assert.False(engine.CanUndo);

			engine.Redo();
			Assert.Same(sample.Policy.Roles, role.Owner);
			// Redo puts the role back at index 2, after Author and Reviewer.
			Assert.Equal(2, sample.Policy.Roles.IndexOf(role));
			Assert.Equal(string.Empty, engine.RedoLabel);
			sample.Policy.States.Clear();
			// A new change clears the redo stack.
			Assert.False(engine.CanRedo);
			engine.Undo();
			// Clear is undone as one step, which restores all three states and their owner.
			Assert.Equal(3, sample.Policy.States.Count);
			Assert.Same(sample.Policy.States, sample.New.Owner);
		}

		[Fact]
		public void GroupsUndoInOneStepOrRollBackWithoutCommit()
		{
			SamplePolicy sample = new SamplePolicy();
			UndoEngine engine = new UndoEngine();
			engine.RootInstance = sample.Policy;

			using (UndoEngine.UndoGroup group = engine.BeginUndoGroup("Clone Role"))
			{
				sample.Policy.Roles.Add(new Role("Copy"));
				sample.Policy.ActionRules.Remove(sample.CreateRule);
				group.Commit();
			}
			// Both changes inside the committed group form one item, labelled with the group's
			// name.
			Assert.Equal(1, engine.UndoItems.Count);
			Assert.Equal("Clone Role", engine.UndoLabel);
			engine.Undo();
			Assert.Equal(2, sample.Policy.Roles.Count);
			Assert.Same(sample.CreateRule, sample.Policy.ActionRules[0]);

			using (engine.BeginUndoGroup("Failed"))
			{
				sample.Policy.Roles.Add(new Role("Copy"));
				sample.Author.Id = "Writer";
			}
			// Disposing the group without Commit reverts both changes. The result is no undo item
			// and a redo item still available.
			Assert.Equal(2, sample.Policy.Roles.Count);
			Assert.Equal("Author", sample.Author.Id);
			Assert.False(engine.CanUndo);
			Assert.True(engine.CanRedo);
		}
	}
}

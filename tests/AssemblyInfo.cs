using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuabeTro.Tests
{
	/// <summary>
	/// Windows Forms under Mono paints and keeps its windows right only on one thread, so every
	/// test that shows a window runs its code on this one thread. A test that leaves a modal
	/// dialog open fails after two minutes instead of stopping the run.
	/// </summary>
	internal static class UiThread
	{
		private static readonly BlockingCollection<System.Action> _queue = new BlockingCollection<System.Action>();

		static UiThread()
		{
			Thread thread = new Thread(delegate()
			{
				foreach (System.Action action in _queue.GetConsumingEnumerable())
				{
					action();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public static void Run(System.Action action)
		{
			Exception error = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			_queue.Add(delegate
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				finally
				{
					done.Set();
				}
			});
			if (!done.Wait(TimeSpan.FromMinutes(2)))
			{
				throw new TimeoutException("The window thread is blocked, probably by a dialog.");
			}
			if (error != null)
			{
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}
	}

	/// <summary>
	/// Folders of the checkout the tests run in, found by walking up from the test's output folder.
	/// </summary>
	internal static class Checkout
	{
		public static string Folder(string name)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(folder, name)))
			{
				folder = Path.GetDirectoryName(folder.TrimEnd('/'));
			}
			return Path.Combine(folder, name);
		}
	}
}

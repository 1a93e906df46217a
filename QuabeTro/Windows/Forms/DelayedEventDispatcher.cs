using System;
using System.Windows.Forms;

namespace QuabeTro.Windows.Forms
{
	/// <summary>
	/// Calls a handler once, 100 ms after the last of a burst of events, with that event's sender
	/// and arguments; for example once after paging through a tree with the arrow keys.
	/// </summary>
	public sealed class DelayedEventDispatcher : IDisposable
	{
		private Delegate _handler;
		private Timer _timer = new Timer();
		private object _sender;
		private EventArgs _eventArgs;

		public DelayedEventDispatcher(Delegate handler)
		{
			ValidationHelper.ValidateNotNullArgument(handler, "handler");
			_handler = handler;
			_timer.Interval = 100;
			_timer.Tick += new EventHandler(this.HandleTick);
		}

		/// <summary>
		/// Remembers the event and restarts the delay.
		/// </summary>
		public void RegisterAuthenticEvent(object sender, EventArgs e)
		{
			_sender = sender;
			_eventArgs = e;
			_timer.Stop();
			_timer.Start();
		}

		public void Dispose()
		{
			_timer.Dispose();
		}

		private void HandleTick(object sender, EventArgs e)
		{
			_timer.Stop();
			_handler.DynamicInvoke(new object[] { _sender, _eventArgs });
		}
	}
}

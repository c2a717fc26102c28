using System;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Common.Threading
{
	/// <summary>
	/// Raises events on the queue's single worker thread, one at a time, in enqueue order, so a
	/// sender never runs its subscribers on its own thread.
	/// </summary>
	public class EventQueue
	{
		public EventQueue()
			: this(string.Empty)
		{
		}

		public EventQueue(string name)
		{
			Queue = new ExecutionQueue(name);
		}

		private ExecutionQueue Queue { get; set; }

		/// <summary>
		/// The worker thread while it raises an event.
		/// </summary>
		private Thread WorkerThread { get; set; }

		public void Enqueue<T>(EventHandler<T> handler, object sender, T e)
		{
			Enqueue(handler, sender, e, false);
		}

		/// <summary>
		/// A null handler (no subscribers) raises nothing. Passing isLastItem lets the worker end
		/// once this event is raised.
		/// </summary>
		public void Enqueue<T>(EventHandler<T> handler, object sender, T e, bool isLastItem)
		{
			if (handler == null)
				return;
			Queue.Enqueue(new EventItem<T>(this, handler, sender, e), isLastItem);
		}

		/// <summary>
		/// Ends the worker once the queued events are raised. Synchronous waits for that, except
		/// when called from a handler on the worker itself.
		/// </summary>
		public void ShutDown(bool synchronous)
		{
			if (!synchronous || Thread.CurrentThread == WorkerThread)
			{
				Queue.ShutDown(false);
				return;
			}

			using (var done = new ManualResetEvent(false))
			{
				Queue.Enqueue(new EventItem<EventArgs>(this, (s, e) => done.Set(), this, EventArgs.Empty), true);
				done.WaitOne();
			}
		}

		private class EventItem<T> : IExecutable
		{
			public EventItem(EventQueue owner, EventHandler<T> handler, object sender, T e)
			{
				Owner = owner;
				Handler = handler;
				Sender = sender;
				Args = e;
			}

			private EventQueue Owner { get; set; }
			private EventHandler<T> Handler { get; set; }
			private object Sender { get; set; }
			private T Args { get; set; }

			public void Execute()
			{
				Owner.WorkerThread = Thread.CurrentThread;
				try
				{
					Handler(Sender, Args);
				}
				catch (Exception ex)
				{
					// A failing subscriber must not end the worker and with it all later events.
					Logger.LogCatch(MethodBase.GetCurrentMethod(), LogLevel.Error, ex);
				}
				finally
				{
					Owner.WorkerThread = null;
				}
			}
		}
	}
}

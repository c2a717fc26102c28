using System;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Common.Threading
{
	/// <summary>
	/// Calls an action on its own background thread every period (milliseconds) between Start
	/// and Stop. Stop may be called from the action itself: the running tick then still finishes.
	/// </summary>
	public class Poller
	{
		private readonly object _Lock = new object();
		private readonly AutoResetEvent _Wakeup = new AutoResetEvent(false);
		private Thread _Thread;

		public Poller(string name, ThreadPriority priority, Action action, int period)
		{
			Name = name;
			Priority = priority;
			Action = action;
			Period = period;
		}

		public string Name { get; private set; }

		public ThreadPriority Priority { get; private set; }

		public Action Action { get; private set; }

		public int Period { get; private set; }

		/// <summary>
		/// True from Start until Stop.
		/// </summary>
		public bool IsPolling { get; private set; }

		/// <summary>
		/// True from Stop until the polling thread has ended.
		/// </summary>
		public bool IsStopping
		{
			get
			{
				lock (_Lock)
				{
					return !IsPolling && _Thread != null;
				}
			}
		}

		public void Start()
		{
			lock (_Lock)
			{
				if (IsPolling)
					return;

				IsPolling = true;
				if (_Thread != null)
					return; // the old thread is still ending and goes on polling

				_Thread = new Thread(Polling) { Name = Name, Priority = Priority, IsBackground = true };
				_Thread.Start();
			}
		}

		public void Stop()
		{
			lock (_Lock)
			{
				IsPolling = false;
			}
			_Wakeup.Set();
		}

		private void Polling()
		{
			while (true)
			{
				lock (_Lock)
				{
					if (!IsPolling)
					{
						_Thread = null;
						return;
					}
				}

				try
				{
					Action();
				}
				catch (Exception ex)
				{
					// A failing tick must not end polling.
					Logger.LogCatch(MethodBase.GetCurrentMethod(), LogLevel.Error, ex);
				}

				_Wakeup.WaitOne(Period);
			}
		}
	}
}

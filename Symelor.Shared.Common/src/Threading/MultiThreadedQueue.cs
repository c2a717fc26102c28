/*
 * Feeds items to ItemDequeued subscribers on one background thread. Enqueue starts that thread
 * when none is running, and it ends after an idle timeout or once a shutdown drains the queue. A
 * semaphore counts pending signals, while a lock guards the queue and the thread-alive and
 * shutdown flags. Handlers run outside the lock, so producers are not blocked while an item is
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Common.Threading
{
	public class MultiThreadedQueue<T>
	{
		static MultiThreadedQueue()
		{
		    // The default wait is 10 seconds. An app setting is read as milliseconds, so "500"
		    // gives half a second.
		    _TimeOut = new TimeSpan(0, 0, 10);
		    double value;
		    if (double.TryParse(ConfigurationManager.AppSettings["TimeOut_MultiThreadedQueue"], out value))
		        _TimeOut = TimeSpan.FromMilliseconds(value);
        }

        public MultiThreadedQueue()
            : this(string.Empty)
		{
        }

		public MultiThreadedQueue(string name)
		{
			IsShuttingDown = false;
		    _Semaphore = new Semaphore(0, int.MaxValue);
            _queue = new Queue<T>();
            Name = name;
		}

		#region Helper

		public event EventHandler<EventArgs<T>> ItemDequeued;

		public bool IsShuttingDown { get; set; }

		private static TimeSpan TimeOut
		{
			get { return _TimeOut; }
		}

		private readonly object _queueLock = new object();

		private readonly Queue<T> _queue;

		#endregion

		public void Enqueue(T item)
		{
			Enqueue(item, false);
		}

		public void Enqueue(T item, bool isLastItem)
		{
			if (item == null)
				return; //no null items for this queue
			lock (_queueLock)
			{
				if (isLastItem && Logger.IsOn && _dequeueThread != null)
				{
					Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Trace, "ManagedThreadId: " + _dequeueThread.ManagedThreadId + " | ThreadName: " + _dequeueThread.Name + " LastItemEnqued!");
				}
                _queue.Enqueue(item);
				// The flag is overwritten on every enqueue, so any later non-last item clears it
				// again.
				IsShuttingDown = isLastItem;
				if (!IsThreadAlive)
				{
					IsThreadAlive = true;
					_dequeueThread = new Thread(DequeueThread);
					_dequeueThread.Name = string.Format("MultiThreadedQueue - Dequeue Thread ({0})", Name);
					_dequeueThread.IsBackground = true;
					_dequeueThread.Start();
				}
			}
			// One permit is released per item, after the lock, so the waiting thread can take the
			// lock at once.
			_Semaphore.Release();
		}

		private Thread _dequeueThread;
		private Semaphore _Semaphore;
		private string Name { get; set; }
		private bool IsThreadAlive { get; set; }

		public void ShutDown(bool force)
		{
			lock (_queueLock)
			{
				IsShuttingDown = true;
				if (force)
				{
					_queue.Clear();
				}
			}
			// The extra permit wakes an idle dequeue thread, so it sees the flag without waiting
			// for the timeout.
			_Semaphore.Release();
		}

		private void DequeueThread()
		{
			bool loop = true;
			while (loop)
			{
				bool signaled = _Semaphore.WaitOne(TimeOut);
				if (!signaled)
				{
				    lock (_queueLock)
				    {
				        // This runs under the same lock Enqueue uses. An item added at this moment
				        // is either seen here or finds IsThreadAlive false and starts a new
				        // thread.
				        if (_queue.Count == 0)
				        {
				            IsThreadAlive = false;
				            break;
				        }
				    }
				}

				T item;
				lock (_queueLock)
				{
				    if (IsShuttingDown && _queue.Count == 0)
				    {
				        IsThreadAlive = false;
				        break;
				    }
				    if (IsShuttingDown && _queue.Count == 1)
				    {
				        loop = false;
				        item = _queue.Dequeue();
				        IsThreadAlive = false;
				    }
				    else
				    {
				        // A permit with nothing queued, as after a forced clear, just loops back
				        // to wait.
				        if (_queue.Count > 0)
				            item = _queue.Dequeue();
				        else
				            continue;
				    }
				}

				FireItemDequeuedEvent(item);
			}

			if (Logger.IsOn)
			{
				Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Trace, "ManagedThreadId: " + _dequeueThread.ManagedThreadId + " | ThreadName: " + _dequeueThread.Name + " Dequeue thread finished!");
			}
		}

		private void FireItemDequeuedEvent(T item)
		{
		    if (ItemDequeued != null) ItemDequeued(this, new EventArgs<T> {Data = item});
		}

		private static TimeSpan _TimeOut;
	}
}

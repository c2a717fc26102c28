/*
 * Runs each enqueued IExecutable by calling Execute on the single dequeue thread of an underlying
 * MultiThreadedQueue. Items therefore run one at a time, in enqueue order, off the caller's
 * thread.
 */
using System;

namespace Symelor.Shared.Common.Threading
{
	public class ExecutionQueue
	{
		public ExecutionQueue()
			: this(string.Empty)
		{
		}

		public ExecutionQueue(string name)
		{
			Queue = new MultiThreadedQueue<IExecutable>(name);
			Queue.ItemDequeued += OnItemDequeued;
		}

		public void Enqueue(IExecutable item)
		{
			Enqueue(item, false);
		}

		public void Enqueue(IExecutable item, bool isLastItem)
		{
			//no null items for this queue
		    if(item != null) 
                Queue.Enqueue(item, isLastItem);
		}

		public void ShutDown(bool force)
		{
			Queue.ShutDown(force);
		}

		public bool IsShuttingDown
		{
			// A missing queue counts as shutting down.
			get { return Queue == null || Queue.IsShuttingDown; }
		}

		private MultiThreadedQueue<IExecutable> Queue { get; set; }

		private void OnItemDequeued(object sender, EventArgs<IExecutable> e)
		{
		    e.Data.Execute();
		}
	}
}

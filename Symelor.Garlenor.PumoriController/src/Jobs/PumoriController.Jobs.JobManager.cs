using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Jobs
{
	/// <summary>
	/// Runs queued jobs one at a time on a background thread, starting the job at the head of the
	/// queue.
	/// </summary>
	public class JobManager
	{
		private readonly object JobQueueLock = new object();
		private readonly object ShutDownLock = new object();

		#region Singleton Implementation
		private static JobManager _Instance;
		/// <summary>
		/// The first access creates the instance and starts the watcher thread.
		/// </summary>
		public static JobManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new JobManager();
				}

				return _Instance;
			}
		}
		#endregion

		public event JobQueueChangedEventHandler JobQueueChanged;
		public event JobExecutingEventHandler JobExecuting;
		public event JobExecutedEventHandler JobExecuted;

		private Queue<Job> JobQueue { get; set; }
		private Thread JobQueueThread { get; set; }
		private bool IsShuttingDown { get; set; }
		private Job StartedJob { get; set; }

		private JobManager()
		{
			JobQueue = new Queue<Job>();
			IsShuttingDown = false;
			Application.ApplicationExit += OnApplicationExit;
			JobQueueThread = new Thread(JobQueueWatcher);
			JobQueueThread.IsBackground = true;
			JobQueueThread.Name = "Job Queue";
			JobQueueThread.Priority = ThreadPriority.Normal;
			JobQueueThread.Start();
		}

		private void OnApplicationExit(object sender, EventArgs e)
		{
			IsShuttingDown = true;
			// This object serves as the wait/pulse monitor of the watcher loop. The pulse wakes
			// the loop so it sees IsShuttingDown.
			lock (this)
			{
				Monitor.Pulse(this);
			}
		}

		private void OnJobExecuting(object sender, JobExecutingEventArgs args)
		{
			FireJobExecutingEvent(sender, args);
		}

		private void OnJobExecuted(object sender, JobExecutedEventArgs args)
		{
			FireJobExecutedEvent(sender, args);
			args.ExecutedJob.Executed -= OnJobExecuted;

			lock (JobQueueLock)
			{
				// The finished job is still at the head of the queue, so it is removed only now.
				JobQueue.Dequeue();
				FireJobQueueChangedEvent(JobQueue.Count, JobAction.Finished);

				lock (this)
				{
					Monitor.Pulse(this);
				}
			}
		}

		private void FireJobQueueChangedEvent(int numberOfJobsInQueue, JobAction action)
		{
			if (JobQueueChanged != null)
			{
				JobQueueChanged(this, new JobQueueChangedEventArgs(numberOfJobsInQueue, action));
			}
		}

		private void FireJobExecutingEvent(object sender, JobExecutingEventArgs args)
		{
			if (JobExecuting != null)
			{
				JobExecuting(sender, args);
			}
		}

		private void FireJobExecutedEvent(object sender, JobExecutedEventArgs args)
		{
			if (JobExecuted != null)
			{
				JobExecuted(sender, args);
			}
		}

		private void JobQueueWatcher()
		{
			Job currentJon = null;

			while (!IsShuttingDown)
			{
				lock (JobQueueLock)
				{
					// A job already started stays at the head until it finishes; it is not started
					// again when the loop wakes before that.
					if (JobQueue.Count > 0 && JobQueue.Peek() != StartedJob)
					{
						currentJon = JobQueue.Peek();
						StartedJob = currentJon;
						// The reported count leaves out the job being started.
						FireJobQueueChangedEvent(JobQueue.Count - 1, JobAction.Started);
					}
					else
					{
						currentJon = null;
					}
				}

				// The job starts outside JobQueueLock so that its completion handler can take that
				// lock.
				if (currentJon != null)
				{
					currentJon.Executing += OnJobExecuting;
					currentJon.Executed += OnJobExecuted;
					currentJon.ExecuteInternal();
				}

				// The loop wakes when a job is added to an empty queue, when a job finishes, or
				// when the application exits.
				// The wait is bounded, so a pulse that came before it (a job added or finished
				// while the loop was busy) is not lost.
				lock (this)
				{
					Monitor.Wait(this, 100);
				}
			}
		}

		internal void EnqueueJob(Job job)
		{
			lock (JobQueueLock)
			{
				JobQueue.Enqueue(job);
				FireJobQueueChangedEvent(JobQueue.Count, JobAction.Added);

				// Pulse only if the queue was empty. Otherwise a job is running, and its
				// completion pulse starts the next one.
				if (JobQueue.Count == 1)
				{
					lock (this)
					{
						Monitor.Pulse(this);
					}
				}
			}
		}
	}
}

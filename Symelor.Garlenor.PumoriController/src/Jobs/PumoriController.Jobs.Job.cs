/*
 * Runs a queue of tasks strictly one after another as a single unit, reporting progress and one
 * final result. Execute may be called only once: it sums the step counts of the tasks queued so
 * far into a ProgressController and hands the job to JobManager, which later calls
 * ExecuteInternal. ExecuteInternal takes the next task, subscribes to its events and starts it.
 * OnTaskExecuted then unsubscribes, records the task and either starts the next one or raises
 * Executed. A failed task ends the chain. Tasks still queued are never run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Tasks;
using Symelor.Garlenor.PumoriController.Tasks.Programmer;
using Symelor.Shared.Common;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers;

namespace Symelor.Garlenor.PumoriController.Jobs
{
	public sealed class Job
	{
		public event JobExecutingEventHandler Executing;
		public event JobExecutedEventHandler Executed;
		public event EventHandler<FileTransferingEventArgs> FileTransfering;
		public event SimpleFileTransferingEventHandler SimpleFileTransfering;
		/// <summary>
		/// Pending tasks in run order; each is dequeued when started and moved to
		/// ExecutedTasksInternal when it finishes.
		/// </summary>
		private Queue<Task> Tasks { get; set; }
		private List<Task> ExecutedTasksInternal { get; set; }
        private ProgressController ProgressController { get; set; }
        private bool ExecutedCalled { get; set; }

        /// <summary>
        /// Checks only the tasks still queued, not the one currently running; any negative
        /// TotalSteps makes it false.
        /// </summary>
        private bool IsProgressAvailable
        {
            get
            {
                if (Tasks != null)
                {
                    foreach (Task task in Tasks)
                    {
                        if (task.TotalSteps < 0)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public Task[] ExecutedTasks
        {
            // ToArray builds a new array, so callers cannot change the internal list through it.
            get { return ExecutedTasksInternal.ToArray(); }
        }

		public Job()
		{
            ExecutedCalled = false;
            ExecutedTasksInternal = new List<Task>();
            Tasks = new Queue<Task>();
		}

		public Job(Task task)
		{
            ExecutedCalled = false;
            ExecutedTasksInternal = new List<Task>();
            Tasks = new Queue<Task>();
			AddTask(task);
		}

		private void OnFileTransfering(object sender, FileTransferingEventArgs args)
		{
			if (FileTransfering != null)
			{
				FileTransfering(sender, args);
			}
		}

		private void OnSimpleFileTransfering(object sender, SimpleFileTransferingEventArgs args)
		{
			if (SimpleFileTransfering != null)
			{
				// Re-wraps the arguments with this job as their source, while the original sender
				// is passed through unchanged.
				SimpleFileTransfering(sender, new SimpleFileTransferingEventArgs(this, args.Progress,
				                                                                 args.TransferingFile,
				                                                                 args.NumberOfTotalFiles,
				                                                                 args.NumberOfCurrentFile));
			}
		}

		private void OnTaskExecuting(object sender, TaskExecutingEventArgs args)
		{
            // Adopts the task's own step count when the job's total was unknown (-1), the
            // remaining tasks all report their steps, and this task reports a positive count.
            if (IsProgressAvailable && ProgressController.TotalSteps == -1 && args.TotalSteps > 0)
			{
				ProgressController.TotalSteps = args.TotalSteps;
			}

			// With an unknown total, a step is performed only while progress is still 0, so later
			// executing events leave progress unchanged; with a known total, every event performs
			// one step.
			if (ProgressController.TotalSteps < 0)
			{
				if (ProgressController.Progress == 0)
				{
                    ProgressController.PerformStep();
				}
			}
			else
			{
                ProgressController.PerformStep();
			}

			if (Logger.IsOn)
			{
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, string.Format("Total Steps: {0}, Current Step: {1}", args.TotalSteps, args.CurrentStep));
			}

			FireExecutingEvent();
		}

		private void OnTaskExecuted(object sender, TaskExecutedEventArgs args)
		{
			// Detaches from the finished task so that its later events no longer reach this job.
			args.ExecutedTask.Executing -= OnTaskExecuting;
			args.ExecutedTask.Executed -= OnTaskExecuted;

			args.ExecutedTask.FileTransfering -= OnFileTransfering;
			args.ExecutedTask.SimpleFileTransfering -= OnSimpleFileTransfering;

			ExecutedTasksInternal.Add(args.ExecutedTask);

			// On success, the chain continues while tasks remain. On any other result, that result
			// is reported and the remaining tasks stay queued.
			if (args.Result == CommandResult.Successful)
			{
				if (Tasks.Count > 0)
				{
					ExecuteInternal();
				}
				else
				{
					FireExecutedEvent(CommandResult.Successful);
				}
			}

			else
			{
				FireExecutedEvent(args.Result);
			}
		}

		private void FireExecutingEvent()
		{
			if (Executing != null)
			{
				// Each subscriber is started asynchronously through BeginInvoke, so a slow handler
				// does not hold up the task, and handlers may run in any order.
				foreach (JobExecutingEventHandler handler in Executing.GetInvocationList())
				{
					handler.BeginInvoke(this, new JobExecutingEventArgs(this, ProgressController.Progress), null, null);
				}
			}
		}

		private void FireExecutedEvent(CommandResult result)
		{
			if (Executed != null)
			{
				foreach (JobExecutedEventHandler handler in Executed.GetInvocationList())
				{
					handler.BeginInvoke(this, new JobExecutedEventArgs(this, result), null, null);
				}
			}
		}

		internal void ExecuteInternal()
		{
			// Dequeue throws InvalidOperationException on an empty queue, so at least one task
			// must be pending here.
			Task task = Tasks.Dequeue();
			task.Executing += OnTaskExecuting;
			task.Executed += OnTaskExecuted;
			task.FileTransfering += OnFileTransfering;
			task.SimpleFileTransfering += OnSimpleFileTransfering;
			task.Execute();
		}

		public void AddTask(Task task)
		{
			// For a task that is an IParentKeyPlan whose parent key plan already exists on
			// VirtualProgrammer, a SetCurrentKeyPlanTask for that plan is queued directly ahead of
			// it.
			if (task.IsCurrentKeyPlanRequired)
			{
				IParentKeyPlan parentKeytPlan = task as IParentKeyPlan;
				if (parentKeytPlan != null && VirtualProgrammer.Instance.GetExistingKeyPlan(parentKeytPlan.ParentKeyPlan.Name) != null)
				{
					Tasks.Enqueue(new SetCurrentKeyPlanTask(parentKeytPlan.ParentKeyPlan));
				}
			}

			Tasks.Enqueue(task);
		}

		public void Execute()
		{
			// A second call is logged and rejected with an exception, so the task chain and the
			// ProgressController are built only once.
			if (ExecutedCalled)
			{
				if (Logger.IsOn)
				{
					Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "A job can be executed only once.");
				}

				throw new Exception("A job can be executed only once.");
			}

			ExecutedCalled = true;

            // Sums the step counts, so tasks with 3 and 5 steps give 8. The first task with zero
            // or negative steps makes the whole total -1, meaning unknown.
            int totalSteps = 0;
            foreach (var task in Tasks)
            {
                if (task.TotalSteps > 0)
                {
                    totalSteps += task.TotalSteps;
                }
                else
                {
                    totalSteps = -1;
                    break;
                }
            }

            ProgressController = new ProgressController(totalSteps);
			// The job manager, not this method, starts the first task through ExecuteInternal.
			JobManager.Instance.EnqueueJob(this);
		}
	}
}

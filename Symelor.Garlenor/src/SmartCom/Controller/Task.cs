/*
 * Groups one or more jobs under a context and an id, and steps through them in order with a single
 * enumerator. Callers advance with MoveToNextJob or end early with SkipRemainingJobs. Both methods
 * store the job that was current when the task ended as JobWithResult. State and AbortReason are
 * derived from that job, the finished flag and ExecutionException.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.SmartCom.Jobs;
using System;

namespace Symelor.Garlenor.SmartCom.Controller {
	public class Task {
		private ContextBase _Context;
		private Job[] _Jobs;
		private System.Collections.IEnumerator _CurrentJobIterator;
		/// <summary>
		/// False until the first MoveToNextJob, because the enumerator starts before the first
		/// element.
		/// </summary>
		private bool _HasCurrentJob;
		private bool _Finished;
		private Exception _ExecutionException;
		private Job _JobWithResult;
		private string _Id;

		public object Context {
			get { return _Context; }
		}

		public int NumberOfJobs {
			get { return _Jobs.Length; }
		}

		internal Job[] Jobs {
			get { return _Jobs; }
		}

		private System.Collections.IEnumerator CurrentJobIterator {
			get {
				return _CurrentJobIterator;
			}
		}

		internal bool HasCurrentJob {
			get {
				return _HasCurrentJob;
			}
		}

		internal Job CurrentJob {
			get {
				if (!_HasCurrentJob) {
					throw new InvalidOperationException("The task has no current job.");
				}
				return (Job)CurrentJobIterator.Current;
			}
		}

		internal virtual Job JobWithResult {
			get {
				return _JobWithResult;
			}
			set {
				_JobWithResult = value;
			}
		}

		/// <summary>
		/// An execution exception wins over everything. An unfinished task is Pending. A finished
		/// task with no result job, or whose result job has an abort reason, is Aborted.
		/// </summary>
		public Job.JobState State {
			get {
				if (_ExecutionException != null) {
					return Job.JobState.Aborted;
				}
				if (!_Finished) {
					return Job.JobState.Pending;
				}
				if (_JobWithResult == null || _JobWithResult.AbortReason != Job.JobAbortReason.JobNotAborted) {
					return Job.JobState.Aborted;
				}
				if (_JobWithResult.State == Job.JobState.Aborted) {
					// We must have a JobWithResult here and it has been executed
					// => must return the remainders of the __task__ as executed.
					return Job.JobState.Executed;
				}
				return _JobWithResult.State;
			}
		}

		/// <summary>
		/// Stays JobNotAborted until a result job has been recorded.
		/// </summary>
		public Job.JobAbortReason AbortReason {
			get {
				if (_JobWithResult != null) {
					return _JobWithResult.AbortReason;
				}
				return Job.JobAbortReason.JobNotAborted;
			}
		}

		public Exception ExecutionException {
			get { return _ExecutionException; }
			internal set { _ExecutionException = value; }
		}

		public string Id {
			get { return _Id; }
		}

		/// <summary>
		/// The chained constructor runs first, and a one-element array holding null passes its
		/// length check, so null is rejected here.
		/// </summary>
		public Task(ContextBase context, Job job, string id)
			: this(context, new Job[] { job }, id) {
			if (job == null) {
				throw new ArgumentException("Must provide a job.");
			}
		}

		/// <summary>
		/// The array is kept as given, and the enumerator is created once, so a task can be walked
		/// only once.
		/// </summary>
		public Task(ContextBase context, Job[] jobs, string id) {
			if ((jobs == null) || (jobs.Length == 0)) {
				throw new ArgumentException("Must provide at least one job.");
			}

			this._Context = context;
			this._Jobs = jobs;
			this._CurrentJobIterator = _Jobs.GetEnumerator();
			_Id = id;
		}

		/// <summary>
		/// Steps the current job to the next job to execute.
		/// </summary>
		/// <returns>True, if there is another job.</returns>
		internal bool MoveToNextJob() {
			// After the task finishes, further calls return false and leave JobWithResult
			// unchanged.
			if (_Finished) {
				return false;
			}
			// Captured before advancing, because after the last MoveNext the enumerator has no
			// valid Current.
			Job currentJobWithResult = _HasCurrentJob ? CurrentJob : null;
			// _Finished is false here, so State can only be Aborted when ExecutionException is
			// set.
			if (State == Job.JobState.Aborted) {
				// No more jobs to execute if the task is already aborted (e.g. if an operation fails)
				_Finished = true;
			} else {
				_Finished = !_CurrentJobIterator.MoveNext();
			}
			_HasCurrentJob = !_Finished;
			// For jobs [A, B], the first call makes A current and the second makes B current. The
			// third call finishes with JobWithResult B. If an exception is set while A is current,
			// the next call finishes with JobWithResult A.
			if (_Finished) {
				_JobWithResult = currentJobWithResult;
			}
			return _HasCurrentJob;
		}

		/// <summary>
		/// When currentJobHasResult is false, JobWithResult keeps its earlier value, so a task that
		/// had none reports Aborted.
		/// </summary>
		internal void SkipRemainingJobs(bool currentJobHasResult) {
			Job currentJobWithResult = _HasCurrentJob ? CurrentJob : null;
			_Finished = true;
			_HasCurrentJob = false;
			if (currentJobHasResult) {
				_JobWithResult = currentJobWithResult;
			}
		}

	}
}

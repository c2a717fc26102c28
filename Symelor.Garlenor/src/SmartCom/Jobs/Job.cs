using System;
using System.Threading;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

#pragma warning disable 1591
namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Summary description for Job.
    /// </summary>
     [Serializable()]
    public abstract class Job
    {
        #region Definitions

        /// <summary>
        /// Declares the possible states of a given job (pending, successfully executed, aborted).
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public enum JobState
        {
            Pending,
            Executed,
            Aborted,
            Created = Pending,
            JobInWork = Pending
        };

        /// <summary>
        /// Declares the reason of a job abortion.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public enum JobAbortReason
        {
            /// <summary>
            /// The job is not aborted (but is not shure yes).
            /// </summary>
            JobNotAborted,
            NoAbort = JobNotAborted,
            NoError = JobNotAborted,
            NoReason = JobNotAborted,
            /// <summary>
            /// The job was cancelled. When a job is cancelled, the current SubJob is executed and 
            /// the state of the parent job is set to Aborted. A job execution check is not necessary.
            /// The programmer is responsible to make all other SubJobs to a Timeout + invalid login
            /// Reason. When a job is Canceled, no work had to be done for example to send an
            /// abort command to a SmartStick
            /// </summary>
            JobCanceled,
            RemoteLoginFailed,
            RemoteDataNotFound,
            RemoteAccessDenied,
            RemoteCommunicationError,
            FileError,
            ParameterError,
            LocalPathNotFound,
            NoCfCardInserted,
            InvalidCfCardInserted,
            LocalExecutionDenied,
            NoData, Busy,
            IncompatibleHardware,
            IncompatibleFirmware,
            CommunicationAborted,
            NoValidMedia,
            DataNotInterpretable,
            NoUsableSegment,
            SegmentUnderCharged,
            UndefinedFailure,
            OksFrameNotProcessed,
            TransmissionError,
            PartialStructuresNotSuppported,
            ElolegicNotAvailable,
            ElostarNotAvailable,
            ActuatorConfigurationError,
            UserAborted,
            ProgrammingMasterNotPresent,
            MasterMismatch,
            VirtualMasterNameConflict,
            AnyReason
        }
        #endregion
        #region Variables

        /// <summary>
        /// Enables automatically connecting to hardware if a job uses it.
        /// Default value is false.
        /// </summary>
        protected static bool _AutoConnect = false;

        // -------------------------------------------------------------------

        /// <summary>
        /// The standard time until a cancelled control command job is aborted. 
        /// </summary>
        protected const int _DefaultCancelTime = 10;

        // -------------------------------------------------------------------

        internal CollectionSignal _SignalListOut = new CollectionSignal(1); // command list of out signals
        internal CollectionSignal _SignalListIn = new CollectionSignal(1);  // command list of in signals
        internal CollectionJob _SubJobsList = null;  // subjobs list, generator of signals
        internal SystemLog _Log = null;
        internal Signal _ActualSignal = null;

        // -------------------------------------------------------------------

        /// <summary>
        /// State of the process.
        /// </summary>
        protected JobState _JobState = JobState.Pending;

        /// <summary>
        /// Is actual current progress.
        /// </summary>
        protected int _Progress = 0;
        private int _ProgressMax = 0;

        /// <summary>
        /// Necesarry number of steps to complete the operation... This is a very rude
        /// estimation.
        /// </summary>
        protected int _Steps = 1;

        /// <summary>
        /// True when the user was informed with an abortion.
        /// </summary>
        private bool _ClientInformedAboutJobEnd       = false;

        /// <summary>
        /// Abortion reason.
        /// </summary>
        private JobAbortReason _AbortReason      = JobAbortReason.JobNotAborted;

        // -------------------------------------------------------------------

        /// <summary>
        /// Communication channel of the hardware executing the job.
        /// </summary>
        protected int _ComControlInstance;

        /// <summary>
        /// When the job object was built.
        /// </summary>
        protected DateTime _StartTime;

        /// <summary>
        /// Unique job identificator.
        /// </summary>
        private ulong _ID = 0;

        /// <summary>
        /// set to true to keep the job alive, set to false to finish the job.
        /// </summary>
        protected bool _KeepJobAlive = false;

        // -------------------------------------------------------------------

        /// <summary>
        /// True when the job state is changed directly in the thread of the 
        /// received signal. 
        /// Could be set from one job to all his subjobs to sign that they sould
        /// also notifiy their finish in this way.
        /// WARNING: The notification needs a thread switch to call the parent 
        /// Execute method! Theoretically it could be possible that more than one
        /// thread runs through the parents execute at the same time if more then
        /// one in thread notifications occure
        /// </summary>
        bool _InThreadNotification = false;

        protected bool _LocalExecutionAllowed = false;
        private bool _CancelTimerElapsed = false;
        private bool _CancelRequested = false;

        private System.Threading.Timer _CancelTimer;

        #endregion Variables
        #region Properties

        public static bool AutoConnect
        {
            get
            {
                return _AutoConnect;
            }
            set
            {
                _AutoConnect = value;
            }
        }

        /// <summary>
        /// Main job state property.
        /// </summary>
        [System.ComponentModel.Category("Job")]
        public JobState State
        {
            get
            {
                return _JobState;
            }
        }

        /// <summary>
        /// Job percentual progress.
        /// </summary>
        [System.ComponentModel.Category("Job")]
        public int Progress
        {
            get
            {
                return _Progress;
            }
        }

        /// <summary>
        /// If the property State is aborted, this gives the reason.
        /// </summary>
        [System.ComponentModel.Category("Job")]
        public JobAbortReason AbortReason
        {
            get
            {
                return _AbortReason;
            }
        }

        /// <summary>
        /// Device that executes this job.
        /// </summary>
        [System.ComponentModel.Category("Job")]
        public int ComChannel
        {
            get
            {
                return _ComControlInstance;
            }
        }

        /// <summary>
        /// Number of signals pending to be executed.
        /// </summary>
        [System.ComponentModel.Category("Job")]
        internal int SignalsPending
        {
            get
            {
                return _SignalListOut.Count - _SignalListIn.Count;
            }
        }

        /// <summary>
        /// True when the job can be performed locally on the hardware build into the PC
        /// (contactless cl200).
        /// </summary>
        [System.ComponentModel.Category("Job")]
        public bool LocalExecutionAllowed
        {
            get
            {
                return _LocalExecutionAllowed;
            }
        }

        /// <summary>
        /// Unique job identificator.
        /// </summary>
        [System.ComponentModel.Category("Remote Control")]
        internal ulong ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        protected bool InThreadNotification
        {
            get
            {
                return _InThreadNotification;
            }
            set
            {
                _InThreadNotification = value;
            }
        }

        protected bool CancelTimerElapsed
        {
            get
            {
                return _CancelTimerElapsed;
            }
        }

        protected bool CancelRequested
        {
            get
            {
                return _CancelRequested;
            }
        }

        /// <summary>
        /// Returns the first pending subjob, or null when there is none. Subjobs run strictly in
        /// list order, so this is the one currently executing.
        /// </summary>
        protected Job CurrentSubJob
        {
           get
           {
              // better not use an iterator here because it could be that the chain
              // is not complete, since it is build at runtime.
              if (_SubJobsList != null)
              {
                 for (int index = 0; index < _SubJobsList.Count; index++)
                 {
                    if (_SubJobsList[index]._JobState == JobState.Pending)
                    {
                       return _SubJobsList[index];
                    }
                 }
              }
              return null; 
           }
        }
        #endregion Properties
        #region Events

        /// <summary>
        /// About the end of a job.
        /// </summary>
        public delegate void FinishedEventDelegate(int channel, Job job);
        public event FinishedEventDelegate Finished;

        // -------------------------------------------------------------------

        /// <summary>
        /// Indicates every time new execution operation is made. Used to determine percentual progress.
        /// </summary>
        public delegate void ProgressEventDelegate(int channel, int percent);
        public event ProgressEventDelegate ProgressIndication;

        internal delegate void RemoteFinishedEventDelegate(int channel, Job job);
        internal event RemoteFinishedEventDelegate RemoteFinished;

        internal delegate void RemoteProgressEventDelegate(int channel, int percent, ulong jobID);

        #endregion
        #region Construction / Finalization

        internal Job()
        {
            _Progress = 0;
           _ProgressMax = 0;
            _Steps = 1;
            _LocalExecutionAllowed = false;
            _KeepJobAlive = false;
            _InThreadNotification = false;
            _CancelTimerElapsed = false;
            _CancelRequested = false;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Builds the job. This method sets the job to a pending state, preparing for the 
        /// execution lists ('_SignalListOut' and '_SignalListIn').
        /// </summary>
        /// <param name="instance">Communication channel that executes this job.</param>
        internal virtual void Build(int instance)
        {
           // The log name includes the ID, so ID must be set before Build, as AddSubJob and
           // InsertSubJob do.
           _Log = new SystemLog(instance, ToString() + " ID 0x" + ID.ToString("X"));
           _Log.Write("<b>Building the new job, ID 0x" + ID.ToString("X") + "</b>");
            _ComControlInstance = instance;
            _SignalListOut = new CollectionSignal(1);
            _SignalListIn  = new CollectionSignal(1);
            _ActualSignal = null;
            _JobState    = JobState.Pending;
            _Progress    = 0;
            _ProgressMax = 0;
            _ClientInformedAboutJobEnd = false;
            _Steps       = 1;
            _StartTime   = DateTime.Now;
            _CancelTimerElapsed = false;
            _CancelRequested = false;
            // Rebuilding a job discards any subjobs from an earlier build.
            if (_SubJobsList != null)
            {
                _Log.Write("Already existing SubJobList removed");
                _SubJobsList.Clear();
                _SubJobsList = null;
            }
            // When the channel is configured for a CF card, jobs that do not allow local execution
            // end at once with LocalExecutionDenied.
            if (ComControl.GetInstance(_ComControlInstance).CurrentConfiguration.GetType() == typeof(ConfigCF)
                && this._LocalExecutionAllowed == false)
            {
                Abort(JobAbortReason.LocalExecutionDenied);
            }
        }

        /// <summary>
        /// Uncontrolled cancel stops any running cancel timer and aborts immediately. Controlled
        /// cancel sets the flag and gives the derived class the default of 10 seconds to finish.
        /// </summary>
        public void Cancel(bool controlled)
        {
           if(!controlled)
           {
              Timer timer = Interlocked.Exchange(ref _CancelTimer, null);
              if(timer != null)
              {
                 timer.Change (Timeout.Infinite,Timeout.Infinite);
                 timer.Dispose();
                 if (_Log != null)
                 {
                    _Log.Write("Cancel Timer terminated");
                 }
              }

              Abort(JobAbortReason.JobCanceled);
           }
           else
           {
              _CancelRequested = true;
              Cancel(new TimeSpan(0,0,_DefaultCancelTime));
           }
        }

        /// <summary>
        /// Cancels a job which is currently running.
        /// </summary>
        public virtual void Cancel(TimeSpan timeout)
        {
           if (_Log != null)
           {
              _Log.Write("Controlled cancel is not supported in this class, terminating");
           }
           Abort(JobAbortReason.JobCanceled);
        }

        public void Cancel()
        {
           Cancel(false);
        }

         protected void SetCancelTimer(bool active, int seconds)
         {
            if (active)
            {
               // One-shot timer, because the period is Infinite. 10 seconds gives a due time of
               // 10000 ms. A running timer is replaced without being disposed.
               _CancelTimer = new Timer(new TimerCallback(CancelTimer), 0, seconds * 1000, Timeout.Infinite);
               if (_Log != null)
               {
                  _Log.Write("Activating Cancel Timer, timeout = " + seconds.ToString() + " s");
               }
            }
            else
            {
               if (_CancelTimer != null)
               {
                  _CancelTimer.Change(Timeout.Infinite,Timeout.Infinite);
                  _CancelTimer.Dispose();
                  _CancelTimer = null;
                  if (_Log != null)
                  {
                     _Log.Write("Cancel Timer terminated");
                  }
               }
            }
         }

         /// <summary>
         /// Pushes the deadline out again, for example while a long transfer still makes progress.
         /// It does nothing when no timer is armed.
         /// </summary>
         protected void FeedCancelTimer(int seconds)
         {
            if (_CancelTimer != null)
            {
               _CancelTimer.Change(seconds * 1000, Timeout.Infinite);
               if (_Log != null)
               {
                  _Log.Write("Feeding cancel timer: " + seconds.ToString());
               }
            }
         }

         /// <summary>
         /// Runs on a thread-pool thread. The elapsed flag is set before the uncontrolled cancel,
         /// so code reacting to the abort can see it was a timeout.
         /// </summary>
         private void CancelTimer(object state)
         {
            _CancelTimerElapsed = true;
            Timer timer = Interlocked.Exchange(ref _CancelTimer, null);
            if (timer != null)
            {
               timer.Change(Timeout.Infinite,Timeout.Infinite);
               timer.Dispose();
            }

            if (_Log != null)
            {
               _Log.Write("CancelTimer shot, shutting down the job");
            }
            Cancel();
         }

        /// <summary>
        /// Detaches subjob handlers so cleaned subjobs no longer call back into this job.
        /// </summary>
        public virtual void Clean()
        {
            _SignalListIn.Clear();
            _SignalListOut.Clear();
            _ActualSignal = null;
            if (this._SubJobsList != null)
            {
                foreach (Job subJob in this._SubJobsList)
                {
                    subJob.Clean();
                    subJob.Finished = null;
                    subJob.ProgressIndication = null;
                }
            }
        }

        /// <summary>
        /// Gates all the received signals to the Job process for verification and 
        /// new signals creation or removing.
        /// </summary>
        /// <param name="command">Last received command.</param>
        /// <param name="frame">Data associated with the received command.</param>
        internal virtual bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            // Every received signal counts as one step. With _Steps = 4, the third signal gives
            // 3*100/4 = 75. _ProgressMax only grows and is capped at 100, so the reported progress
            // never goes back.
            _Progress++;
            if (_Steps == 0)
                _Steps = 1;
            int temp = _Progress * 100 / _Steps;
            if (_ProgressMax < temp)
            {
               _ProgressMax = temp;
            }

            if(_ProgressMax > 100)
            {
               _ProgressMax = 100;
            }

            // No progress is reported once the job is no longer pending.
            if ((ProgressIndication != null) && (_JobState == JobState.Pending))
            {
                ProgressIndication(_ComControlInstance, _ProgressMax);
            }

            return true;
        }

        protected void ShotProgressIndicationEvent(int progressVal)
        {
            if (progressVal > 100)
            {
                progressVal = 100;
            }

            if((ProgressIndication != null)&&(_JobState == JobState.Pending))
            {
                ProgressIndication(_ComControlInstance, progressVal);
            }
        }

        public virtual void OnFinished()
        {
        }

        /// <summary>
        /// Reports the end of the job. _ClientInformedAboutJobEnd makes sure the finish handlers
        /// run at most once, even though Execute and Abort can both reach this point.
        /// </summary>
        protected void ShotFinishedEvent()
        {

            // calculate the finish time.
            TimeSpan t = DateTime.Now - _StartTime;
            if (_Log != null)
            {
                _Log.Write("Finished, time needed: [s] " + t.TotalSeconds.ToString());
            }
            // Must come before the state change: ShotProgressIndicationEvent reports only while
            // the job is Pending, so the final 100 % would be dropped afterwards.
            ShotProgressIndicationEvent(100);
            if (_JobState == Job.JobState.Pending || _AbortReason == JobAbortReason.JobNotAborted)
            {
               _JobState = Job.JobState.Executed;
            }
            if (!_ClientInformedAboutJobEnd)
            {
               if(RemoteFinished != null)
               {
                  RemoteFinished(this._ComControlInstance,this);
               }

               if (Finished != null)
               {
                  // Subjobs are notified directly on the current thread. Other jobs notify through
                  // EventThread, so their handlers do not run inside this call.
                  if (InThreadNotification)
                  {
                     Finished(this._ComControlInstance, this);
                  }
                  else
                  {
                     EventThread thread = new EventThread(Finished, new object[] { this._ComControlInstance, this });
                  }
               }
               OnFinished();
               _ClientInformedAboutJobEnd = true;
            }
        }

        internal void LaunchFinishedEvent()
        {
            if (Finished != null)
            {
               Finished(_ComControlInstance, this);
            }
        }

        /// <summary>
        /// A subjob gets the parent ID plus its position plus 1. For example, parent 0x10 with two
        /// subjobs gives 0x13. It is built before it is added, so a Build that throws leaves it out
        /// of the list.
        /// </summary>
        protected void AddSubJob(Job job)
        {
            if (_SubJobsList == null)
            {
                _SubJobsList = new CollectionJob(1);
            }
            try
            {
               job.ID = ID + (ulong)_SubJobsList.Count + 1;
               // Subjobs finish on the signal thread, so the parent can react, for example by
               // inserting a master wait, before the next Execute.
               job.InThreadNotification = true;
               job.Build(_ComControlInstance);
               _SubJobsList.Add(job);
            }
            catch (Symelor.Garlenor.SmartCom.SmartComException ex1)
            {
                if (_Log != null)
                {
                   _Log.WriteError("Error while building a job: " + ex1.Message);
                }
                SystemDebugLog.WriteLine("Error while building a job: " + ex1.Message);
                Abort(JobAbortReason.ParameterError);
            }
            catch(Exception x)
            {
               if (_Log != null)
               {
                  _Log.WriteException(x);
               }
               Abort(JobAbortReason.UndefinedFailure);
            }
            
        }

        /// <summary>
        /// Same as AddSubJob, but places the job right after jobBefore. The ID is still taken from
        /// the list count, so IDs do not follow list order.
        /// </summary>
        protected void InsertSubJob(Job job, Job jobBefore)
        {
            if (_SubJobsList == null)
            {
                _SubJobsList = new CollectionJob(1);
            }
            try
            {
               job.ID = ID + (ulong)_SubJobsList.Count + 1;
               job.InThreadNotification = true;
               job.Build(_ComControlInstance);
               _SubJobsList.InsertAfter(job, jobBefore);
            }
            catch (SmartComException ex1)
            {
                if (_Log != null)
                {
                   _Log.WriteError("Error while building a job: " + ex1.Message);
                }
                SystemDebugLog.WriteLine("Error while building a job: " + ex1.Message + "(" + ex1.Source + ")");
                Abort(JobAbortReason.ParameterError);
            }
            catch (Exception x)
            {
                SystemDebugLog.WriteLine("Unhandled exception in " + this.ToString() + ": " + x.Message);
                if (_Log != null)
                {
                    _Log.WriteException(x);
                }
                Abort(JobAbortReason.UndefinedFailure);
            }
        }

        /// <summary>
        /// Only the first pending subjob receives the signal, which matches the order in which
        /// Execute runs subjobs.
        /// </summary>
        internal bool HandleReceivedSignalInSubJobs(CommandCode command, byte[] frame)
        {
            if (_SubJobsList != null)
            {
                for (int index = 0; index < _SubJobsList.Count; index++)
                {
                    if (_SubJobsList[index]._JobState == JobState.Pending)
                    {
                        _SubJobsList[index].HandleReceivedSignal(command, frame);
                        return true;
                    }
                }
            }
            return false;
        }

        // -------------------------------------------------------------------

        /// <summary>
        /// Aborts a job with the specified reason. Call is finish event after last
        /// subjob has been aborted.
        /// </summary>
        internal virtual void Abort(JobAbortReason reason)
        {
           // Serialized with Execute on this job's lock, so an abort cannot interleave with
           // sending a signal.
           lock (this)
           {
              if (_Log != null)
              {
                 if (reason != JobAbortReason.JobNotAborted)
                 {
                    if (reason == JobAbortReason.JobCanceled)
                    {
                       _Log.WriteWarning("Canceled");
                    }
                    else
                    {
                       _Log.WriteWarning("ABORTED: " + reason.ToString());
                    }
                 }
              }
              _JobState = JobState.Aborted;
              _AbortReason = reason;
              _KeepJobAlive = false;
              ShotFinishedEvent();
           }
        }

        // -------------------------------------------------------------------

        /// <summary>
        /// Local execution of the job: The commands list is executed and the 
        /// responses are processed with the 'HandleReceivedSignal' method. At the
        /// end of the execution the Finish event is called 
        /// </summary>
        /// <returns> 
        /// False, if the sent command still waits for a response after the 
        /// timeout has elapsed, true if finished
        /// </returns>
        internal bool Execute()
        {
           lock (this)
           {
               if(_JobState != JobState.Pending)
               {
                   ShotFinishedEvent();
                   return true;
               }

               if (_SubJobsList != null)
               {
                   for (int index = 0; index < _SubJobsList.Count; index++)
                   {
                       if (_SubJobsList[index]._JobState == JobState.Pending)
                       {
                           _SubJobsList[index].Execute();
                           return false;
                       }
                   }
                   // A job with subjobs sends no signals of its own. It ends once all subjobs have
                   // left Pending, unless _KeepJobAlive holds it open.
                   if (!_KeepJobAlive)
                   {
                       ShotFinishedEvent();
                       return true;
                   }
                   return false;
               }

               if (_SignalListOut == null)
               {
                   return false;
               }

               if (_SignalListOut.Count == 0)
               {
                   return false;
               }

               for (int index=0; index <_SignalListOut.Count; index++)
               {
                   Signal signal = _SignalListOut[index];
                   // Pending means a response to this signal is still outstanding, so nothing
                   // further is sent.
                   if (signal.State == Signal.SignalState.Pending)
                   {
                       return false;
                   }

                   if (signal.State == Signal.SignalState.Waiting)
                   {
                       if(index == 0 && this._Log != null)
                       {
                           this._Log.WriteTitle(2, "New job execution starts", this.ToString(), "ID = 0x" + ID.ToString("X"));
                       }
                       // Marked Pending before sending, so a response arriving during SendSignal
                       // finds the right state and _ActualSignal.
                       signal.State = Signal.SignalState.Pending;
                       _ActualSignal = signal;
                       try
                       {
                           ComDataLink.GetInstance(_ComControlInstance).SendSignal(signal);
                       }
                       catch (Exception x)
                       {
                           this._Log.WriteException(x);
                           Abort(Job.JobAbortReason.TransmissionError);
                       }
                       return false;
                   }
               }
               if (!_KeepJobAlive)
               {
                   ShotFinishedEvent();
                   return true;
               }
               return false;
           }
        }
        #endregion
    }
}

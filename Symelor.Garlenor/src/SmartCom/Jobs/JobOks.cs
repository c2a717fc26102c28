using System;
using System.Threading;
using Symelor.Garlenor.GarlenorSegment.SegmentData;
using Symelor.Garlenor.GarlenorSegment.SegmentData.OksFctSegment;
using Symelor.Garlenor.GarlenorSegment.SegmentData.OksTrbSegment;
using Symelor.Garlenor.GarlenorSegment.SegmentData.ToggleSegment;
using Symelor.Garlenor.GarlenorSegment.SegmentManager;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Job that runs an offline update exchange as a Legic phase: enable, one data command per
    /// segment step, then disable. A timeout shuts the phase down, and per-frame results are
    /// translated into abort reasons.
    /// </summary>
    [Serializable]
    public class JobOks : Job
    {
        private JobAbortReason _JobAbortReasonFct;
        private JobAbortReason _JobAbortReasonTrb;
        private JobAbortReason _JobAbortReasonToggle;

        /// <summary>
        /// Milliseconds allowed between two received responses before the timeout callback starts
        /// the shutdown.
        /// </summary>
        const int _OksTimeout = 10000;

        /// <summary>
        /// Timeout timer to check the OKS processing progress
        /// </summary>
        Timer _OksTimeoutTimer;

        /// <summary>
        /// Guards the timeout timer and the signal lists against the timer callback thread
        /// </summary>
        private readonly object _TimerLock = new object();

        /// <summary>
        /// The OKS frames containing all information about the Offline update of Legic
        /// </summary>
        SegmentBaseFrame[] _OksFrames;

        /// <summary>
        /// True, when the action should be started
        /// </summary>
        bool _Startup;

        /// <summary>
        /// True, when the Job should be shut down. The response has to be received nevertheless.
        /// </summary>
        bool _ShutDownRequestSent;

        /// <summary>
        /// Segmenter instance
        /// </summary>
        protected SegmentManager _SegmentManager;

        /// <summary>
        /// LogEventType (transfer error, smart card error, parameter error)
        /// </summary>
        object _LogEventType;

        /// <summary>
        /// Wraps a single frame in a one-element array so all other code can treat the frames
        /// uniformly.
        /// </summary>
        public JobOks(SegmentBaseFrame oksFrame)
        {
            this._SegmentManager = new SegmentManager();
            // The job stays alive across several round trips until the disable answer clears this
            // flag.
            this._KeepJobAlive = true;
            this._OksFrames = new SegmentBaseFrame[1];
            this._OksFrames[0] = oksFrame;
        }

        /// <summary>
        /// The array is kept as given, and its order must match the failure status array of the
        /// segment manager, which is indexed by frame position.
        /// </summary>
        public JobOks(SegmentBaseFrame[] oksFrames)
        {
            this._SegmentManager = new SegmentManager();
            this._KeepJobAlive = true;
            this._OksFrames = oksFrames;
        }

        /// <summary>
        /// Returns the OKS frame set by the client.
        /// </summary>
        public SegmentBaseFrame OksFrame
        {
            // Throws on an empty array; with several frames only the first one is returned.
            get { return this._OksFrames[0]; }
        }

        /// <summary>
        /// Returns/Set the OKS frame(s) set by the client
        /// </summary>
        public SegmentBaseFrame[] OksFrames
        {
            get { return this._OksFrames; }
            set { this._OksFrames = value; }
        }

        /// <summary>
        /// Returns the OKS fct frame that is used in the JobOks instance
        /// </summary>
        public OksFctFrame OksFunctionFrame
        {
            get
            {
                // Returns the first matching frame, so any later frames of the same type are
                // ignored here.
                foreach (SegmentBaseFrame oksFrame in _OksFrames)
                {
                    if (oksFrame is OksFctFrame)
                        return oksFrame as OksFctFrame;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the OKS trace back frame that is used in the JobOks instance
        /// </summary>
        public OksTrbFrame OksTracebackFrame
        {
            get
            {
                foreach (SegmentBaseFrame oksFrame in _OksFrames)
                {
                    if (oksFrame is OksTrbFrame)
                        return oksFrame as OksTrbFrame;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the Toggle frame that is used in the JobOks instance
        /// </summary>
        public ToggleFrame ToggleFrame
        {
            get
            {
                foreach (SegmentBaseFrame oksFrame in _OksFrames)
                {
                    ToggleFrame toggleFrame = oksFrame as ToggleFrame;
                    if (toggleFrame != null)
                        return toggleFrame;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the JobAbortReason of OksFctJob. If the JobAbort is failed, the
        /// JobAbortReason of the not processed Offline update function is returned.
        /// </summary>
        public JobAbortReason StateFunction
        {
            get { return _JobAbortReasonFct; }
        }

        /// <summary>
        /// Returns the JobAbortReason of OksTrbJob. If the JobAbort is failed, the
        /// JobAbortReason of the not processed Offline update traceback function is returned.
        /// </summary>
        public JobAbortReason StateTraceBack
        {
            get { return _JobAbortReasonTrb; }
        }

        /// <summary>
        /// Returns the JobAbortReason of ToggleJob
        /// </summary>
        public JobAbortReason StateToggle
        {
            get { return _JobAbortReasonToggle; }
        }

        /// <summary>
        /// Returns the LogEventType (e.g. transfer error, smart card error, parameter error)
        /// </summary>
        public object LogEventType
        {
            get { return _LogEventType; }
            set { _LogEventType = value; }
        }

        #region SmartCom Job overrides

        /// <summary>
        /// Segments all frames up front; a segmentation failure aborts the job before any signal is
        /// queued.
        /// </summary>
        internal override void Build(int instance)
        {
            base.Build(instance);
            // The segment manager must know the maximum command length before segmenting so that
            // each command fits one Legic data signal.
            this._SegmentManager.MaxCommandLenght = SignalLegicData.MaxLegicDataLength;
            try
            {
                // Initialize OKS segmenter
                this._SegmentManager.DoSegmentJob(_OksFrames);
            }

            catch (Exception ex)
            {
                _Log.WriteException(ex);
                Abort(JobAbortReason.ParameterError);
                return;
            }
            // The flag is reset here so that a rebuilt job does not read a stale disable answer as
            // the shutdown confirmation.
            this._ShutDownRequestSent = false;

            // The two additional steps are the initial Legic phase enabling and Legic phase disabling
            this._Steps = (int)this._SegmentManager.CurrentProgressStep + 2;

            // First signal that should be sent: Legic phase enabling
            this._Startup = true;
            this._SignalListOut.Add(new SignalLegicEnable(true));
        }

        /// <summary>
        /// Distinguishes the enable answer from the disable answer only by the startup flag, so
        /// that flag must be cleared exactly once after the first enable answer.
        /// </summary>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            lock (this._TimerLock)
            {
            if (command == CommandCode.CommandEnableLegicData)
            {
                if (this._Startup)
                {
                    this._Startup = false;
                    SignalLegicEnable enableSignal = new SignalLegicEnable(frame);
                    this._SignalListIn.Add(enableSignal);
                    this._ActualSignal.State = SignalState.Executed;

                    // Returning false ends the job without restarting the timer; no data command
                    // has been queued yet.
                    if (enableSignal.Status != CommandState.StatusOK)
                    {
                        _Log.WriteError("Invalid state received: " + enableSignal.Status.ToString());
                        Abort(JobAbortReason.RemoteAccessDenied);
                        // Stopping of Timeout timer
                        // Because this statement is a "common" statement, this is missing
                        // in the last statement!!
                        return false;
                    }

                    try
                    {
                        // Get the first command
                        _Log.Write("Sending the first Legic signal");
                        this._SignalListOut.Add(new SignalLegicData(this._SegmentManager.GetNextCommand()));
                    }

                    catch (Exception ex)
                    {
                        _Log.WriteException(ex);
                        Abort(JobAbortReason.UndefinedFailure);
                        // Returns true after the abort, so the shared tail below is skipped and
                        // the timer is not restarted.
                        return true;
                    }
                }
                else
                {
                    // Any enable-command answer after startup is treated as the answer to a
                    // disable request.
                    SignalLegicEnable enableSignal = new SignalLegicEnable(frame);
                    this._SignalListIn.Add(enableSignal);
                    this._ActualSignal.State = SignalState.Executed;
                    
                    // Disable so there will be no more keep alive
                    this._KeepJobAlive = false;

                    // Stop the timeout timer
                    StoppTimeoutTimer();

                    // The "Disable LEGIC" answer has been received!
                    if (this._ShutDownRequestSent)
                    {
                        _Log.Write("PD confirmed Legic shut down");
                        HandleFctAndTrbFailureStatus();
                    }
                    // PD did respond too early! Communication break
                    else
                    {
                        // A disable answer that arrives without a request means the device ended
                        // the phase, so the segment manager is told before the per-frame results
                        // are read.
                        this._SegmentManager.CommunicationBreakBecauseOfTimeout();
                        HandleFctAndTrbFailureStatus();
                        _Log.WriteError("Unexpected Legic shut down received");
                        Abort(JobAbortReason.RemoteCommunicationError);
                    }
                    // Stopping of Timeout timer
                    // Because this statement is a "common" statement, this is missing
                    // in the upper statement!!
                    return false;
                }
            }

            else if (command == CommandCode.CommandLegicData)
            {
                SignalLegicData dataSignal = new SignalLegicData();
                dataSignal.HandleReturn(frame);
                this._SignalListIn.Add(dataSignal);
                this._ActualSignal.State = SignalState.Executed;
                // A non-OK status aborts without a shutdown request, unlike a response that cannot
                // be parsed below.
                if (dataSignal.Status != CommandState.StatusOK)
                {
                    _Log.WriteError("Signal State not ok: " + dataSignal.Status.ToString());
                    Abort(JobAbortReason.ParameterError);
                    return false;
                }

                byte[] response;

                // A response the segment manager rejects ends the phase in an orderly way with a
                // disable request rather than a hard abort.
                try
                {
                    // Entry in the data structure
                    this._SegmentManager.SetResponse(dataSignal.LegicData);
                }
                catch (Exception ex)
                {
                    _Log.WriteException(ex);
                    SendShutDownRequest();
                    return true;
                }

                // Progress bar
                this._Steps = (int)_SegmentManager.CurrentProgressStep;

                response = this._SegmentManager.GetNextCommand();

                // Check for last command
                if (response == null)
                {
                    SendShutDownRequest();
                    return true;
                }
                else
                {
                    this._SignalListOut.Add(new SignalLegicData(response));
                }
            }

            else
            {
                _Log.WriteError("Unhandled command received: " + command.ToString());

                // Other OKS command codes are not defined
                Abort(JobAbortReason.RemoteAccessDenied);
                return false;
            }

            // Only the paths that queued a new signal reach this point, so the timer is restarted
            // only while a response is pending.
            base.HandleReceivedSignal(command, frame);
            // restart timeout timer
            SetTimeoutTimer();
            return true;
            }
        }

        /// <summary>
        /// The timer is stopped first so that its callback cannot queue a shutdown for a job that
        /// is already aborted.
        /// </summary>
        internal override void Abort(JobAbortReason reason)
        {
            // Stopping Timeout timer
            lock (this._TimerLock)
            {
                StoppTimeoutTimer();
            }
            
            // Calls JobBase because only the server can respond
            base.Abort(reason);
        }

        #endregion

        /// <summary>
        /// Sends a shut down request
        /// </summary>
        private void SendShutDownRequest()
        {
            // The flag is set before the signal is queued so that the disable answer is recognised
            // as confirmed and not as a premature shutdown.
            this._ShutDownRequestSent = true;
            this._SignalListOut.Add(new SignalLegicEnable(false));
        }

        /// <summary>
        /// Stopps and disposes the timeout timer
        /// </summary>
        private void StoppTimeoutTimer()
        {
            // Timeout timer stop if needed :)
            if (this._OksTimeoutTimer != null)
            {
                // The timer is disarmed before disposal so that no further callback is scheduled.
                this._OksTimeoutTimer.Change(-1, -1);
                this._OksTimeoutTimer.Dispose();
                this._OksTimeoutTimer = null;
            }
        }

        /// <summary>
        /// Sets the timeout timer
        /// </summary>
        private void SetTimeoutTimer()
        {
            if (this._OksTimeoutTimer == null)
            {
                // The timer fires once after the timeout, because a period of -1 means no repeat.
                this._OksTimeoutTimer = new Timer(new TimerCallback(OksTimeoutTimer),
                                   0,
                                   _OksTimeout,
                                   -1);
            }
            else
            {
                this._OksTimeoutTimer.Change(_OksTimeout,
                                   -1);
            }
        }

        /// <summary>
        /// The timeout timer callback, invoked when the OKS processing timed out
        /// </summary>
        /// <param name="state"></param>
        private void OksTimeoutTimer(Object state)
        {
            lock (this._TimerLock)
            {
                // The timer was already stopped by the receive handler or an abort.
                if (this._OksTimeoutTimer == null)
                    return;
                // The timer is nulled so that a later stop or restart creates a new one.
                this._OksTimeoutTimer.Change(-1, -1);
                this._OksTimeoutTimer.Dispose();
                this._OksTimeoutTimer = null;
                _Log.Write("OKS Timeout timer shot, shutting down the job");
                // Pending data commands are dropped so that only the disable request goes out;
                // clearing the startup flag makes the disable answer go to the shutdown branch.
                this._SignalListOut.Clear();
                this._Startup = false;
                this.SendShutDownRequest();
            }
        }

        /// <summary>
        /// Translate the OKS communication failure status to JobAbortReason
        /// </summary>
        /// <param name="failureStatus"></param>
        /// <returns></returns>
        private JobAbortReason TranslateOksFailureStatus(MediumCommunicationFailure failureStatus)
        {
            switch (failureStatus)
            {
                case MediumCommunicationFailure.NoError:
                    return JobAbortReason.JobNotAborted;
                case MediumCommunicationFailure.JobCancelTraceback:
                    return JobAbortReason.CommunicationAborted;
                case MediumCommunicationFailure.InvalidCardRemoved:
                    return JobAbortReason.NoValidMedia;
                case MediumCommunicationFailure.TBResponseError:
                    return JobAbortReason.DataNotInterpretable;
                case MediumCommunicationFailure.NoTraceback:
                    return JobAbortReason.NoUsableSegment;
                case MediumCommunicationFailure.DecreasedTbValue:
                    return JobAbortReason.SegmentUnderCharged;
                // Any failure status not listed here becomes UndefinedFailure.
                default:
                    return JobAbortReason.UndefinedFailure;
            }
        }

        /// <summary>
        /// Translates the status codes of the OKSfct and OKStrb to the JobAbortReason values
        /// </summary>
        private void HandleFctAndTrbFailureStatus()
        {
           
            // Function and traceback results default to OksFrameNotProcessed when no frame of that
            // type exists; the toggle result is then left unchanged.
            bool Fctfound = false, Trbfound = false;
           
            // find OKS functions
            for (int frameIndex = 0; frameIndex < _OksFrames.Length; frameIndex++)
            {
                if (_OksFrames[frameIndex] is OksFctFrame)
                {
                    // The status array is read at the frame's position, so it must have at least
                    // as many entries as there are frames.
                    _JobAbortReasonFct = TranslateOksFailureStatus(this._SegmentManager.FailureStatusAr[frameIndex]);
                    Fctfound = true;
                }
                else if (_OksFrames[frameIndex] is OksTrbFrame)
                {
                    _JobAbortReasonTrb = TranslateOksFailureStatus(this._SegmentManager.FailureStatusAr[frameIndex]);
                    Trbfound = true;
                }
                else if (_OksFrames[frameIndex] is ToggleFrame)
                {
                    _JobAbortReasonToggle = TranslateOksFailureStatus(this._SegmentManager.FailureStatusAr[frameIndex]);
                }
            }
            
            if (Fctfound == false)
                 _JobAbortReasonFct = JobAbortReason.OksFrameNotProcessed;
            if (Trbfound == false)
                _JobAbortReasonTrb = JobAbortReason.OksFrameNotProcessed; 
                
        }

        public override string ToString()
        {
            return "JobOks";
        }
    }
}

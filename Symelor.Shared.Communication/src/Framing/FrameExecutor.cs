using System;
using System.Reflection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Communication.Framing
{

    /// <summary>
    /// Internal class for executing frames and control command flow (i.e. retries, timeouts ...).
    /// The FrameHandler (in case of `FramingController.TakeFrameControlling`) decides itself, if a certain 
    /// "frameExecutor" is active during sending a frame.
    /// </summary>
    public class FrameExecutor
    {
        /// <summary>
        /// Guards the retry counter, running flag and send delegate across the caller and timer
        /// threads.
        /// </summary>
        private readonly object _lock = new object();

        #region Constructors

        internal FrameExecutor(
            int numberOfRetries,
            bool retryAfterTimeout,
            double timeout,
            SendFrameDelegate sendFrameMethod,
            IFrame executingFrame,
            object key)
        {
            RetryCounter = numberOfRetries;
            RetryAfterTimeout = retryAfterTimeout;
            SendFrameMethod = sendFrameMethod;
            ExecutingFrame = executingFrame;

            // One-shot timer; each send restarts it, so a timeout means no reply since the last
            // send.
            TimeoutTimer = new System.Timers.Timer
                               {
                                   AutoReset = false,
                                   Interval = timeout
                               };
            TimeoutTimer.Elapsed += OnTimeout;

            Key = key;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs after actual execution timeout.
        /// </summary>
        public event EventHandler<FrameEventArgs> FrameExecutionTimeout;

        /// <summary>
        /// Occurs after given number of retries is exceeded.
        /// </summary>
        public event EventHandler<FrameEventArgs> RetriesExceeded;

        #endregion

        #region Methods
        /// <summary>
        /// Use to to start resending of a frame when it does not match hardware spec
        /// </summary>
        public void Resend()
        {
            // Stopped before the lock so a pending timeout cannot retry at the same time.
            TimeoutTimer.Stop();

            lock (_lock)
            {
                // Shares the retry budget with timeouts, so short replies and timeouts together
                // allow at most the configured retries.
                if (RetriesLeft > 0)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, string.Format("Retry Frame sent"));
                    }

                    SendFrameMethod(ExecutingFrame);
                    RetriesLeft--;
                    TimeoutTimer.Start();
                }
                else
                {
                    // Fires while holding _lock; the handler's listener takes _frameExecutorLock,
                    // so locking must stay in that order to avoid deadlock.
                    FireRetriesExceededEvent();

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, string.Format("Retry Frame Execution Fired!"));
                    }
                }
            }

        }

        internal void Start()
        {
            lock (_lock)
            {
                if (SendFrameMethod != null)
                {
                    // Retry budget resets at every Start.
                    RetriesLeft = RetryCounter;
                    IsRunning = true;
                    SendFrameMethod(ExecutingFrame);
                    TimeoutTimer.Start();
                }
            }
        }

        internal void Stop()
        {
            lock (_lock)
            {
                TimeoutTimer.Stop();
                IsRunning = false;
            }
        }

        internal void Terminate()
        {
            lock (_lock)
            {
                TimeoutTimer.Stop();
                IsRunning = false;
                // Clearing the delegate stops retries from a timer callback already past the Stop
                // call.
                SendFrameMethod = null;
            }
        }

        /// <summary>
        /// Stops execution timer and raise event if requested.
        /// </summary>
        private void OnTimeout(object sender, System.Timers.ElapsedEventArgs e)
        {
            // -> auto reset does not work correct...see problem with pointer fixing in "ReceiveHandler.Timer_Elapsed()"
            // so manually stop the timer...
            TimeoutTimer.Stop();

            lock (_lock)
            {
                // A terminated or stopped executor ignores late timer ticks.
                if (IsRunning)
                {
                    if (RetryAfterTimeout && RetriesLeft > 0)
                    {
                        // -> only exectute, if there is a valid sendFrameMethod (should not be null unless terminated...)
                        if (SendFrameMethod != null)
                        {
                            if (Logger.IsOn)
                            {
                                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, string.Format("Timeout Retry Frame sent"));
                            }

                            SendFrameMethod(ExecutingFrame);
                            RetriesLeft--;
                            TimeoutTimer.Start();
                        }
                    }
                    else
                    {
                        FireFrameExecutionTimeoutEvent();

                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, string.Format("Retry Frame Execution Fired!"));
                        }
                    }
                }
            }
        }

        private void FireFrameExecutionTimeoutEvent()
        {
            if (FrameExecutionTimeout != null)
                FrameExecutionTimeout(this, new FrameEventArgs(ExecutingFrame));
        }

        private void FireRetriesExceededEvent()
        {
            if (RetriesExceeded != null)
                RetriesExceeded(this, new FrameEventArgs(ExecutingFrame));
        }

        #endregion

        #region Properties

        public IFrame ExecutingFrame { get; private set; }

        /// <summary>
        /// The frame as it was handed to SendFrame, before WrapFrame; errors are reported with it.
        /// </summary>
        public IFrame RequestFrame { get; internal set; }

        public bool IsRunning { get; private set; }

        public object Key { get; private set; }

        private int RetryCounter { get; set; }

        private int RetriesLeft { get; set; }

        private bool RetryAfterTimeout { get; set; }

        private System.Timers.Timer TimeoutTimer { get; set; }

        private SendFrameDelegate SendFrameMethod { get; set; }

        #endregion
    }
}

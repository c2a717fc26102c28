using System.Reflection;
using System.Timers;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Diagnostics;
using Timer = System.Timers.Timer;

namespace Symelor.Garlenor.PumoriController.Communication
{
    #region class FrameExecutor
    /// <summary>
    /// This class handles the execution of a frame/request. The user can specify a number of
    /// retries and timeouts are also handled. The class needs to be informed about the result of
    /// frames/request from the command handler or from the communication manager. Using this info,
    /// if the execution is finished then a corresponding event will be fired.
    /// </summary>
    class FrameExecutor
    {
        #region Event(s)

        #region Aborted

        /// <summary>
        /// Is being used to notify subscribers about the result of the execution. 
        /// </summary>
        internal event FrameExecutionAbortedEventHandler Aborted;

        #endregion

        #endregion

        #region Properties (and side depending fields)

        /// <summary>
        /// This field holds the original number of retries. This value will be used when the first
        /// execution was not successful and a re-execution is planned.
        /// </summary>
        private int _RetryCounter;

        /// <summary>
        /// A property for <see cref="_RetryCounter" />.
        /// </summary>
        private int RetryCounter
        {
            get { return _RetryCounter; }
        }

        /// <summary>
        /// This field holds the number of retries left. This field will be decreased with every time
        /// when a retry is started.
        /// </summary>
        private int _RetriesLeft;

        /// <summary>
        /// A property for <see cref="_RetriesLeft" />.
        /// </summary>
        private int RetriesLeft
        {
            get { return _RetriesLeft; }
            set { _RetriesLeft = value; }
        }

        /// <summary>
        /// This field represents whether the re-execution after a timeout should be handled
        /// automatically or manually. True for auto retries, otherwise false.
        /// </summary>
        private bool _RetryAfterTimeout;

        /// <summary>
        /// A property for <see cref="_RetryAfterTimeout" />.
        /// </summary>
        private bool RetryAfterTimeout
        {
            get { return _RetryAfterTimeout; }
        }

        /// <summary>
        /// This field holds the reference to the timer that handles the timeouts.
        /// </summary>
        private readonly Timer _TimeoutTimer = new Timer();

        /// <summary>
        /// A property for <see cref="_TimeoutTimer" />.
        /// </summary>
        private Timer TimeoutTimer
        {
            get { return _TimeoutTimer; }
        }

        /// <summary>
        /// This field holds the reference to the send frame method that will be used
        /// in case of retry executions.
        /// </summary>
        private SendFrameDelegate _SendFrameMethod;

        /// <summary>
        /// A property for <see cref="_SendFrameMethod" />.
        /// </summary>
        private SendFrameDelegate SendFrameMethod
        {
            get { return _SendFrameMethod; }
            set { _SendFrameMethod = value; }
        }

        /// <summary>
        /// This field holds the reference to the to executed/executing frame. Both object is
        /// necessary to get the escaped representation of the frame.
        /// Because if this execution ends with a retry then this frame needs to be resent.
        /// </summary>
        private Frame _ExecutingFrame;

        /// <summary>
        /// A property for <see cref="_ExecutingFrame" />.
        /// </summary>
        private Frame ExecutingFrame
        {
            get { return _ExecutingFrame; }
        }

        /// <summary>
        /// This field holds whether the <see cref="FrameExecutor" /> instance is running or not. 
        /// </summary>
        internal bool IsRunning { get; private set; }

        /// <summary>
        /// A simple lock object.
        /// </summary>
        private object Lock = new object();
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor that takes a delegate object that will be used in the case of a re-execution.
        /// Also a reference must be passed to the <see cref="Frame" /> object that represents the
        /// frame/request.
        /// </summary>
        /// <param name="numberOfRetries">The number of retries.</param>
        /// <param name="retryAfterTimeout">A flag whether the retry after a timeout shall be handled automatically.</param>
        /// <param name="timeout">The maximum time that the executor waits for a response before it takes an action.</param>
        /// <param name="sendFrameMethod">The reference to the delegate object that will be used for re-executions.
        /// Must not be null.</param>
        /// <param name="executingFrame">The reference to the executing frame object. Must not be null.</param>
        internal FrameExecutor(int numberOfRetries, bool retryAfterTimeout, int timeout, SendFrameDelegate sendFrameMethod, 
            Frame executingFrame)
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Verbose);

            // Only the configured count is stored here; RetriesLeft is reloaded from it on every
            // Start, so restarting the same executor begins with the full number of retries again.
            _RetryCounter = numberOfRetries;
            _RetryAfterTimeout = retryAfterTimeout;
            _SendFrameMethod = sendFrameMethod;
            _ExecutingFrame = executingFrame;

            // AutoReset is off so each Start arms exactly one timeout; every resend or error path
            // restarts the timer explicitly, and without this a stale period could fire again
            // while a reply is already being handled.
            TimeoutTimer.AutoReset = false;
            // Interval is in milliseconds and must be greater than zero, because
            // System.Timers.Timer rejects zero or negative intervals when this property is set.
            TimeoutTimer.Interval = timeout;
            TimeoutTimer.Elapsed += OnTimeout;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// An event handler method for the timeout event of the <see cref="TimeoutTimer" />.
        /// Depending on whether the retry/re-execution needs to be handled automatically or
        /// manually either the event for a failure will be fired or the frame will be
        /// re-sent.
        /// </summary>
        /// <param name="sender">A reference to the firing instance.</param>
        /// <param name="e">The event arguments object that transports some informations.</param>
        private void OnTimeout(object sender, ElapsedEventArgs e)
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            // The timer is stopped before the lock is taken so a concurrent Resend or
            // ErrorReceived that already holds the lock cannot be overtaken by a second elapse.
            TimeoutTimer.Stop();

            lock (Lock)
            {
                // IsRunning is checked under the lock because Stop or Terminate may have run after
                // the timer elapsed but before this handler got the lock; in that case the late
                // timeout is silently dropped.
                if (IsRunning)
                {
                    // With zero configured retries, or with automatic retry off, a timeout goes
                    // straight to TimeoutExceeded; with 2 retries, the frame is resent twice and
                    // the third timeout aborts.
                    if (RetryAfterTimeout && RetriesLeft > 0) // retry after timeout
                    {
                        if (SendFrameMethod(ExecutingFrame.EscapedFrame)) // successful resent
                        {
                            // The counter is decremented only after a successful send, so a failed
                            // send never consumes a retry; it aborts with NotConnected instead.
                            RetriesLeft--;
                            TimeoutTimer.Start();
                        }
                        else // frame couldn't be re-transmitted which results in NotConnected error
                        {
                            FireAbortedEvent(CommunicationResult.NotConnected);
                        }
                        return; // exit OnTimeout, so the event won't be fired
                    }

                    // timeout has nothing to do with retries/resends or retries exceeded
                    FireAbortedEvent(CommunicationResult.TimeoutExceeded);
                }
            }
        }
        #endregion

        #region Method(s)
        
        #region Fire Event(s)

        /// <summary>
        /// This method fires the <see cref="Aborted" /> event.
        /// </summary>
        /// <param name="error">The result code that will be used to fire the event.</param>
        private void FireAbortedEvent(CommunicationResult error)
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Critical, $"Communication Result: {error}");

            // Every abort path goes through here, so the timer is always stopped before
            // subscribers run and cannot fire again during their handling.
            TimeoutTimer.Stop();
            
            // The event is raised inside the caller's lock, so a subscriber that calls back into
            // Resend, ErrorReceived or Terminate on another thread would block until this returns.
            if (Aborted != null)
                Aborted(this, new FrameExecutionAbortedEventArgs(error));
        }
        #endregion

        #region public methods
        /// <summary>
        /// Starts the timer and everything is being prepared for the execution.
        /// If the sending of the frame fails due to some errors then an event will be fired.
        /// </summary>
        internal void Start()
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            // The retry budget is reset before the first send, so the initial transmission is not
            // counted as a retry.
            RetriesLeft = RetryCounter;
            IsRunning = true;
            // The first send happens outside the lock; a failure here aborts with NotConnected
            // without ever arming the timer.
            if (SendFrameMethod(ExecutingFrame.EscapedFrame))
            {
                TimeoutTimer.Start();
            }
            else
            {
                FireAbortedEvent(CommunicationResult.NotConnected);
            }
        }

        /// <summary>
        /// Stops the timer and the execution is terminated.
        /// </summary>
        internal void Stop()
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            // Stop does not take the lock; a timeout handler already inside the lock may still
            // fire its event once, but later ones see IsRunning false.
            TimeoutTimer.Stop();
            IsRunning = false;
        }

        /// <summary>
        /// Terminates the execution so that no events will fire. This method is important because an executor
        /// needs to unsubscribe and remove references before it will be deleted from the garbage collector.
        /// </summary>
        internal void Terminate()
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            TimeoutTimer.Stop();

            lock (Lock)
            {
                IsRunning = false;
                // After this, SendFrameMethod is null, so a later Resend or Start on this instance
                // would throw when it calls the delegate; only OnTimeout is guarded, by IsRunning.
                SendFrameMethod = null;
            }
        }

        /// <summary>
        /// Resends the frame again.
        /// </summary>
        internal void Resend()
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            TimeoutTimer.Stop();

            lock (Lock)
            {
                // Unlike OnTimeout, this path ignores RetryAfterTimeout and IsRunning, so a manual
                // resend is allowed whenever retries remain.
                if (RetriesLeft > 0)
                {
                    if (SendFrameMethod(ExecutingFrame.EscapedFrame)) // successful resent
                    {
                        RetriesLeft--;
                        TimeoutTimer.Start();
                    }
                    else // frame couldn't be re-transmitted which results in NotConnected error
                    {
                        FireAbortedEvent(CommunicationResult.NotConnected);
                    }
                }
                else
                {
                    // The retry budget is exhausted, so the abort reports RetriesExceeded rather
                    // than the original error.
                    FireAbortedEvent(CommunicationResult.RetriesExceeded);
                }
            }
        }

        /// <summary>
        /// Is called if an error frame was received. There two different types of error frames. One type is the checksum error.
        /// Actually this class wouldn't need to know anything about the type. It's up to the communication manager to handle incoming frames.
        /// It's important to know that the re-execution count needs to be decreased during grave communications errors, otherwise the
        /// host communication channel might get congested.
        /// </summary>
        internal void ErrorReceived(CommunicationResult error)
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Critical, $"Communication Result: {error}");

            TimeoutTimer.Stop();

            lock (Lock)
            {
                // An error frame consumes a retry but sends nothing; the timer is only rearmed so
                // the peer has another timeout period to answer.
                if (RetriesLeft > 0)
                {
                    RetriesLeft--;
                    TimeoutTimer.Start();
                }
                else
                {
                    // IsRunning is cleared before the event so a timeout racing this call cannot
                    // abort a second time.
                    IsRunning = false;
                    FireAbortedEvent(error);
                }
            }
        }
        #endregion

        #endregion

    }
    #endregion

}

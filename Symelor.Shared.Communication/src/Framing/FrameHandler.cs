using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Shared.Common;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Threading;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers;

namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Class for handling/managing frames.
    /// Instances are connected in a chain of responsibilities via their <see cref="LowerLayeredFrameHandler"/>.
    /// </summary>
    public abstract class FrameHandler : IFrameHandler, IFrameControlling, IDisposable
    {
        private readonly IFrameHandler _lowerLayeredFrameHandler;
        private readonly MultiThreadedQueue<IFrame> _sendQueue;
        private readonly object _frameExecutorLock = new object();

        /// <summary>
        /// Contructs a frameHandler that represents topmost layered software.
        /// </summary>
        protected FrameHandler()
        {
            FrameExecutors = new Dictionary<object, FrameExecutor>();

            // Frames are sent from the queue's own thread through OnSendQueueFrameDequeued, so
            // SendFrame returns without waiting for the wire.
            _sendQueue = new MultiThreadedQueue<IFrame>("SendQueue for: " + GetType().Name);
            _sendQueue.ItemDequeued += OnSendQueueFrameDequeued;

            FrameControlling = FrameControlling.SendControlled;

            // All public events go through this queue, so subscribers run off the receive and
            // timer threads and never inside _frameExecutorLock.
            NotificationQueue = new EventQueue("Frame Handler (" + GetType().Name + ")");
        }

        /// <summary>
        /// Contructs a frameHandler that represents a lower layer.
        /// </summary>
        /// <param name="frameHandler">The next lower layered <see cref="IFrameHandler"/> and its subscription.</param>
        protected FrameHandler(IFrameHandler frameHandler) : this()
        {
            _lowerLayeredFrameHandler = frameHandler;
            // Subscribing here makes this handler the upper layer: the lower layer's receptions,
            // errors and sends are re-raised from this instance.
            _lowerLayeredFrameHandler.FrameReceived += OnFrameReceived;
            _lowerLayeredFrameHandler.ErrorOccured += OnFrameHandlerErrorOccured;
            _lowerLayeredFrameHandler.FrameSent += OnFrameHandlerFrameSent;
        }

        /// <summary>
        /// Occurs after framehandling stuff is done i.e. received CheckSum is correct.
        /// You need to lookup the corresponding request frame yourself / attach "ContextData"
        /// -> To avoid eventuell race condition, use FrameHandler.TerminateFrameExecutor() "manually"
        /// Should only be raised by the <see cref="IFrameHandler"/> responsible for the respective layer.
        /// </summary>
        public event EventHandler<FrameEventArgs> FrameReceived;

        /// <summary>
        /// Occurs after a frame was sent over the wire.
        /// </summary>
        public event EventHandler<FrameEventArgs> FrameSent;

        /// <summary>
        /// Occurs when a error occured.
        /// -> i.e. Timeout, ChecksumError...
        /// </summary>
        public event EventHandler<FrameErrorArgs> ErrorOccured;

        /// <summary>
        /// Determines the behavior of frame handling.
        /// Default is <see cref="Communication.Framing.FrameControlling.SendControlled"/>, which makes every frame
        /// to a request. Could be switched to <see cref=" Communication.Framing.FrameControlling.TakeFrameControlling" />
        /// which makes it possible, to have a mixture of requesting and unrequested frames.
        /// </summary>
        public FrameControlling FrameControlling { get; set; }
        
        private EventQueue NotificationQueue { get; set; }
        private Dictionary<object, FrameExecutor> FrameExecutors { get; set; }

        /// <summary>
        /// Used only when IsFrameDataLenghtCheckEnabled is set; a matching reply with fewer
        /// FrameData bytes makes the pending frame be resent.
        /// </summary>
        public int MinFrameDataLenght { get; set; }

        public bool IsFrameDataLenghtCheckEnabled { get; set; }

        /// <summary>
        /// Method to add a frame to be sent to the device.
        /// </summary>
        /// <param name="frame">Frame to be sent to the device</param>
        public void SendFrame(IFrame frame)
        {
            _sendQueue.Enqueue(frame);
        }

        public virtual void Dispose()
        {
            // Send Queue and Frame Executord support shutdown independently
            if (_sendQueue != null)
            {
                _sendQueue.ItemDequeued -= OnSendQueueFrameDequeued;
                // Shut down first so no new frame is dequeued and sent while the rest of the
                // handler is being torn down.
                _sendQueue.ShutDown(true);
            }

            if (NotificationQueue != null)
            {
                NotificationQueue.ShutDown(synchronous: true);
                // After this the Fire* methods see null and drop events silently, so late
                // callbacks after Dispose raise nothing.
                NotificationQueue = null;
            }

            if (LowerLayeredFrameHandler != null)
            {
                // Disposing cascades down the chain, so a lower handler must not be shared with
                // another upper handler.
                LowerLayeredFrameHandler.Dispose();
            }
        }

        internal void ClearFrameExecutors()
        {
            lock (_frameExecutorLock)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, FrameExecutors.Count + " FrameExecutors will be cleared!");
                }
                FrameExecutors.Clear();
            }
        }

        /// <summary>
        /// Wraps a frame (e.g. encapsulation).
        /// </summary>
        /// <param name="frame">Frame to wrap</param>
        /// <returns>Wrapped frame</returns>
        protected virtual IFrame WrapFrame(IFrame frame)
        {
            return frame;
        }

        /// <summary>
        /// Unwraps a frame (e.g. to remove encapsulation).
        /// </summary>
        /// <param name="frame">Frame to unwrap</param>
        /// <returns>Unwrapped frame</returns>
        protected virtual IFrame UnwrapFrame(IFrame frame)
        {
            return frame;
        }

        /// <summary>
        /// This mothod should be overridden if the frame with a special key value should be completed with a frame with default key (1)
        /// </summary>
        protected virtual IList<IFrame> AnalyzeReceivedFrame(IFrame receivedFrame)
        {
            return new List<IFrame> { receivedFrame };
        }

        /// <summary>
        /// Reports an unrequested received frame.
        /// Should only be called by an <see cref="IFrameHandler"/>.
        /// </summary>
        /// <param name="frame">Received frame.</param>
        protected void UnrequestedFrameWasReceived(IFrame frame)
        {
            FireFrameReceivedEvent(frame, FrameReceivedType.Unrequested);
        }

        /// <summary>
        /// Should only be called by an <see cref="IFrameHandler"/>.
        /// </summary>
        protected void FrameWasReceived(IFrame frame)
        {
            FireFrameReceivedEvent(frame, FrameReceivedType.Requested);
        }

        /// <summary>
        /// Terminates a frameExecutor by it's key(FrameKey)
        /// </summary>
        protected void TerminateFrameExecutor(object key)
        {
            // Lock is reentrant, so callers that already hold _frameExecutorLock may call this.
            lock (_frameExecutorLock)
            {
                if (key == null)
                    throw new ArgumentNullException("key", "Key can not be null");

                if (FrameExecutors.ContainsKey(key))
                {
                    if (FrameExecutors[key] != null)
                    {
                        FrameExecutors[key].Terminate();
                        FrameExecutors[key] = null;
                        // Removing the entry frees the key, so the next frame with the same key
                        // can start a new executor.
                        FrameExecutors.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the next lower layered frameHandler's sendFrame Method.
        /// This method can be overridden for handling i.e. transformation, encoding, encryption, ...
        /// </summary>
        /// <param name="frame">The frame to send.</param>
        protected virtual void SendFrameInternal(IFrame frame)
        {
            if (frame != null)
            {
                // A handler with a device writes raw bytes itself; otherwise the frame goes to the
                // lower layer's send queue, whose FrameSent is re-raised from here once it is sent.
                if (Device != null)
                {
                    Device.SendData(frame.FrameData);
                    FireFrameSentEvent(frame);
                }
                else if (_lowerLayeredFrameHandler != null)
                {
                    _lowerLayeredFrameHandler.SendFrame(frame);
                }
                else
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "Fire Framedata send Error: " + frame);
                    }

                    FireErrorOccuredEvent(FrameError.DataSendingError, frame);
                }
            }
        }

        /// <summary>
        /// Occurs after an error occured.
        /// -> i.e. DeviceClosed, Timeout, ChecksumError...
        /// </summary>
        protected void OnDeviceErrorOccured(object sender, ErrorEventArgs e)
        {
            lock (_frameExecutorLock)
            {
                // Each pending frame gets its own error event, with the frame as it was handed to
                // SendFrame; the executors are not terminated here and keep running until their
                // timeout or retries end.
                foreach (FrameExecutor executor in FrameExecutors.Values)
                {
                    IFrame requestFrame = executor.RequestFrame;

                    // Other ErrorType values raise no event.
                    switch (e.Error)
                    {
                        case ErrorType.DataSendingError:
                            FireErrorOccuredEvent(FrameError.DataSendingError, requestFrame);
                            break;
                        case ErrorType.DriverClosed:
                            FireErrorOccuredEvent(FrameError.DeviceClosed, requestFrame);
                            break;
                        case ErrorType.Other:
                            FireErrorOccuredEvent(FrameError.UnspecifiedError, requestFrame);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs after framehandling stuff is done i.e. received CheckSum is correct.
        /// -> Checks if a frameExecutor needs to be completed and removed.
        /// -> If yes -> FrameReceived(frame,true) is raised...
        /// -> else ->   FrameReceived(frame,false) is raised.
        /// </summary>
        protected virtual void OnFrameReceived(object sender, FrameEventArgs e)
        {
            if (e.Frame != null)
            {
                // Hook only here! -> This determines, which frames are analyzed...then for complete frames:
                // check, if the frame completes a frame that is executing
                IList<IFrame> frames = AnalyzeReceivedFrame(e.Frame);
                ControlReceivedFrames(frames);
            }
        }

        protected virtual void OnFrameHandlerFrameSent(object sender, FrameEventArgs e)
        {
            if (e.Frame != null)
            {
                FireFrameSentEvent(e.Frame);
            }
        }

        /// <summary>
        /// Check, if a received (and completely parsed) frame completes a frame that is executing.
        /// Whenever a frame completes an exectuted frame, cancel its execution and fire a FrameReceived
        /// event. Otherwise an appropriate uncompleted frame is fired.
        /// </summary>
        /// <param name="receivedFrames">A list of frames received i.e. a list of completely parsed frames from a <see cref="DataBufferedFrameHandler"/>.</param>
        protected void ControlReceivedFrames(IList<IFrame> receivedFrames)
        {
            if (receivedFrames != null)
            {
                foreach (IFrame frame in receivedFrames)
                {
                    bool isRequestUncompleting = false;

                    // Frame checking must decide whether a certain received frame should be enclosed in a frame event argument
                    // which must be specified by the according frame handler
                    lock (_frameExecutorLock)
                    {
                        // Frames without a key share the default key 1, so only one keyless
                        // request can be pending at a time.
                        object key = frame.FrameKey ?? DefaultFrameExecutorKey;
                        if (FrameExecutors.ContainsKey(key) && FrameExecutors[key] != null)
                        {
                            // A too-short reply counts as a retry, not a completion, and no event
                            // is raised for it.
                            if (IsFrameDataLenghtCheckEnabled && frame.FrameData.Count < MinFrameDataLenght)
                            {
                                FrameExecutors[key].Resend();
                                
                                // Later frames in the same list are still matched and reported.
                                continue;
                            }

                            IFrame sendFrame = FrameExecutors[key].ExecutingFrame;
                            // Matching uses the stored sent frame, so subclasses can compare
                            // against data the reply no longer carries.
                            isRequestUncompleting = IsFrameControlled(sendFrame, frame); 

                            if (isRequestUncompleting)
                            {
                                // the received frame has been checked against a sent frame...
                                // so it has to be uncovered (see comment in method summary)
                                TerminateFrameExecutor(key);
                            }
                        }
                    }

                    // see comment above...
                    // -> look if the sent and the received frame belong together...
                    // -> something odd happend when receiving something...fire UnrequestedFrameReceived
                    // -> when everything is fine in decoding, FrameReceived is still fired with reference to the received Frame
                    // -> but! the wrapped expecting frame will not be fired, because Encoder.IsFrameControlled returns false
                    // -> this allows especially the use of FrameControlling.TakeFrameControlling
                    IFrame unwrappedFrame = UnwrapFrame(frame);
                    // With no pending executor for the key, or when IsFrameControlled rejects it,
                    // the frame is reported as Unrequested.
                    FireFrameReceivedEvent(unwrappedFrame, isRequestUncompleting ? FrameReceivedType.Requested : FrameReceivedType.Unrequested);
                }
            }
        }

        /// <remarks>
        /// This method uses the stored sent frame, not the in parameter passed frame.
        /// This is cause the sent frame may contain information which is lost during communication.
        /// </remarks>
        protected virtual bool IsFrameControlled(IFrame sentFrame, IFrame receivedFrame)
        {
            // Default accepts any reply with the pending key as the answer.
            return true;
        }

        /// <summary>
        /// Occurs after an error occured.
        /// -> i.e. Timeout, ChecksumError...
        /// </summary>
        private void OnFrameHandlerErrorOccured(object sender, FrameErrorArgs e)
        {
            FireErrorOccuredEvent(e.Error, e.Frame);
        }

        /// <summary>
        /// Handles both timeout and retries exceeded, so both arrive as FrameError.Timeout.
        /// </summary>
        private void OnFrameExecutionTimeout(object sender, FrameEventArgs e)
        {
            // The error carries the frame as it was handed to SendFrame, so the waiting command
            // recognizes it as its own.
            IFrame requestFrame = e.Frame;
            lock (_frameExecutorLock)
            {
                FrameExecutor executor = sender as FrameExecutor;
                if (executor != null)
                {
                    requestFrame = executor.RequestFrame;

                    object key = executor.Key;

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, String.Format("Frame execution Timout: {0}", key));
                    }

                    // Terminating first frees the key before the error event, so a resend from an
                    // error handler can create a new executor.
                    TerminateFrameExecutor(key);
                }
            }

            FireErrorOccuredEvent(FrameError.Timeout, requestFrame);
        }

        private void OnSendQueueFrameDequeued(object sender, EventArgs<IFrame> e)
        {
            IFrame wrappedFrame = WrapFrame(e.Data);

            if (wrappedFrame != null)
            {
                // SendControlled sets the default; with TakeFrameControlling a non-null
                // IsControlled on the unwrapped frame overrides it per frame.
                bool isSendControlled = (FrameControlling & FrameControlling.SendControlled) != 0;
                if ((FrameControlling & FrameControlling.TakeFrameControlling) != 0)
                    if (e.Data.IsControlled != null)
                        isSendControlled = (bool)e.Data.IsControlled;

                // -> determine, if (cause of the controlling) this frame has to be added to the frame executor
                if (isSendControlled)
                {
                    // -> determine, if (cause of the controlling) there is already a frame executor for this type of frame,
                    // which has to be canceled (due to the frame handler settings) ...
                    lock (_frameExecutorLock)
                    {
                        object key = wrappedFrame.FrameKey ?? DefaultFrameExecutorKey;
                        // While an executor is pending for a key, another controlled frame with
                        // that key is dropped silently, not queued or sent.
                        if (!FrameExecutors.ContainsKey(key))
                        {
                            TimeSpan timeout = wrappedFrame.ReceiveTimeout;
                            // Example with Frame defaults: 2 s timeout and 3 retries give up to 4
                            // sends and about 8 s before the Timeout error.
                            var executor = new FrameExecutor(wrappedFrame.Retries, true, timeout.TotalMilliseconds,
                                 SendFrameInternal, wrappedFrame, key) { RequestFrame = e.Data };
                            FrameExecutors.Add(key, executor);

                            // now start the frame Executor
                            executor.FrameExecutionTimeout += OnFrameExecutionTimeout;
                            executor.RetriesExceeded += OnFrameExecutionTimeout;
                            executor.Start();
                        }
                    }
                }
                else
                {
                    SendFrameInternal(wrappedFrame);
                }
            }
        }

        private void FireFrameReceivedEvent(IFrame frame, FrameReceivedType frameReceivedType)
        {
            if (NotificationQueue != null)
                NotificationQueue.Enqueue(FrameReceived, this, new FrameEventArgs(frame, frameReceivedType));
        }

        private void FireFrameSentEvent(IFrame frame)
        {
            if (NotificationQueue != null)
                NotificationQueue.Enqueue(FrameSent, this, new FrameEventArgs(frame));
        }

        private void FireErrorOccuredEvent(FrameError error, IFrame frame)
        {
            if (NotificationQueue != null)
                NotificationQueue.Enqueue(ErrorOccured, this, new FrameErrorArgs(error, frame));
        }

        /// <summary>
        /// Shared key for frames whose FrameKey is null.
        /// </summary>
        private const int DefaultFrameExecutorKey = 1;

        /// <summary>
        /// The underlying device.
        /// </summary>
        /// <remarks>
        /// If the device is null, the frameHandler is handling a device on a lower layer...
        /// </remarks>
        public IDevice Device { get; protected set; }

        public IFrameHandler LowerLayeredFrameHandler
        {
            get { return _lowerLayeredFrameHandler; }
        }
    }
}

/*
 * Sends a list of frames over the device connection and turns the replies into a result.
 * Subclasses add frames with AddFrame before the start. InitializeExecution subscribes to the
 * connection's FrameReceived and ErrorOccured events, and FinalizeExecution unsubscribes. Each
 * ExecuteInternal call sends the next frame, and ProcessType decides whether the next frame
 * follows at once or waits for a reply. AnalyzeFrame classifies each reply, which either continues
 * the sequence or finishes the command. The whole command counts as one progress step.
 */
using System;
using System.Collections.Generic;
using Symelor.Shared.Common;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public abstract class Command<T> : BatchProcess, ICommand
    {
        #region Fields
        /// <summary>
        /// Serializes sending, so reading the index, incrementing it and sending stay together.
        /// </summary>
        private readonly object _sendFrameLock = new object();
        private bool _disposed;
        /// <summary>
        /// Copied to every frame when set, and to frames added later by AddFrame.
        /// </summary>
        private bool? _isControlled;
        /// <summary>
        /// Index of the next frame to send; it is a field so Interlocked can increment it.
        /// </summary>
        private int _nextFrameListIndex;
        #endregion


        #region Properties
        /// <summary>
        /// A command is one step however many frames it sends, so a Job's progress advances once
        /// per command.
        /// </summary>
        public override int EffectiveSteps => 1;
        public override int EstimatedSteps => 1;

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public T CommandResultValue { get; protected set; }
        public ProcessType ProcessType { get; set; }
        public bool? IsControlled
        {
            get { return _isControlled; }
            set
            {
                _isControlled = value;
                foreach (var frame in FrameList)
                {
                    frame.IsControlled = value;
                }
            }
        }
        /// <summary>
        /// Frames sent so far, in order. In ProcessAllBeforeWaitForResponse mode their count is
        /// compared with ReceivedFrames.
        /// </summary>
        protected List<IFrame> ExecutedFrames { get; set; }
        /// <summary>
        /// Each reply that the switch in OnFrameReceived handles is added here.
        /// </summary>
        protected List<IFrame> ReceivedFrames { get; set; }
        private bool Disposing { get; set; }
        private List<IFrame> FrameList { get; set; }
        private int NextFrameListIndex
        {
            get => _nextFrameListIndex;
            set => _nextFrameListIndex = value;
        }
        #endregion


        #region Construction
        protected Command()
        {
            FrameList = new List<IFrame>();
            ReceivedFrames = new List<IFrame>();
            ExecutedFrames = new List<IFrame>();
            NextFrameListIndex = 0;

            // Default process type, may be changed in child classes
            ProcessType = ProcessType.ProcessOneAndWaitForItsResponse;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Subscribes before the first frame is sent, since StartExecute calls this before
        /// ExecuteNext. Without a connection it returns false, and the start ends with Error.
        /// </summary>
        protected override bool InitializeExecution()
        {
            if (DeviceConnection != null)
            {
                // subscribe to framereceived, in order to analyze the data in the base class
                DeviceConnection.FrameReceived += OnFrameReceived;

                // subscribe to cancel notification
                DeviceConnection.ErrorOccured += OnErrorOccured;

                return true;
            }

            return false;
        }

        /// <summary>
        /// A null frame is ignored.
        /// </summary>
        protected void AddFrame(IFrame frame)
        {
            if (frame != null)
            {
                frame.IsControlled = IsControlled;
                FrameList.Add(frame);
            }
        }
        
        /// <summary>
        /// Sends one frame per call. In ProcessAllBeforeWaitForResponse and ProcessAndForget modes
        /// it calls ExecuteNext again, so all frames go out in one chain; both locks are reentrant.
        /// Example with three frames in ProcessAllBeforeWaitForResponse mode: frames 1, 2 and 3 are
        /// sent, then ExecuteNext finds nothing to send and IsProcessFinished stays false until
        /// three replies arrive. In ProcessAndForget mode the command ends with Success right after
        /// the last send.
        /// </summary>
        protected override void ExecuteInternal()
        {
            lock (_sendFrameLock)
            {
                // Execute next Frame
                if (NextFrameListIndex < FrameList.Count)
                {
                    var frame = FrameList[NextFrameListIndex];
                    System.Threading.Interlocked.Increment(ref _nextFrameListIndex);

                    DeviceConnection.SendFrame(frame);

                    // Frame is executed
                    ExecutedFrames.Add(frame);

                    // When command should not wait for fram responses -> execute next command instantly
                    if (ProcessType == ProcessType.ProcessAllBeforeWaitForResponse ||
                        ProcessType == ProcessType.ProcessAndForget)
                    {
                        ExecuteNext();
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the list and the index makes HasItemsToExecute false.
        /// </summary>
        protected override void CancelInternal(bool cancelImmediately)
        {
            // In this case, there will be no difference in canceling immediately or not

            FrameList.Clear();
            NextFrameListIndex = 0;
        }

        /// <summary>
        /// True while frames remain unsent; once all frames were sent the finish check decides
        /// whether the command waits for replies.
        /// </summary>
        protected override bool HasItemsToExecute()
        {
            return NextFrameListIndex < FrameList.Count;
        }

        /// <summary>
        /// Only ProcessAllBeforeWaitForResponse waits until every sent frame has a reply. Other
        /// types are finished as soon as no frame is left when ExecuteNext checks. For example, in
        /// ProcessOneAndWaitForItsResponse mode with two frames, reply 1 (Continue) sends frame 2,
        /// and reply 2 (Continue) finds nothing left and ends with Success.
        /// </summary>
        protected override bool IsProcessFinished()
        {
            return ProcessType != ProcessType.ProcessAllBeforeWaitForResponse || ExecutedFrames.Count == ReceivedFrames.Count;
        }

        protected override bool FinalizeExecution()
        {
            if (DeviceConnection != null)
            {
                DeviceConnection.FrameReceived -= OnFrameReceived;
                DeviceConnection.ErrorOccured -= OnErrorOccured;
            }

            return true;
        }

        /// <summary>
        /// Only records the disposal; no resources are released here.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            // Cleanup
            if (!_disposed)
            {
                if (dispose)
                {
                    // Dispose Objects
                    Disposing = true;
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// AnalyzeFrame classifies a received frame for OnFrameReceived; IsFrameForThisCommand is
        /// used only to filter connection errors.
        /// </summary>
        protected abstract AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame);
        protected abstract bool IsFrameForThisCommand(IFrame frame);
        #endregion


        #region Eventhandling
        private void OnFrameReceived(object sender, FrameEventArgs e)
        {
            try
            {
                // Continue records the reply and takes the next step. Finished ends the command
                // with Success even if frames are still unsent. Error gives Error, and
                // FunctionNotImplemented and RedundanceError give Canceled. Any feedback the
                // switch does not match leaves the frame unrecorded and changes nothing.
                switch (AnalyzeFrame(e.Frame))
                {
                    case AnalyzeFeedback.Continue:
                        ReceivedFrames.Add(e.Frame);
                        ExecuteNext();
                        break;

                    case AnalyzeFeedback.Finished:
                        ReceivedFrames.Add(e.Frame);
                        FinishingBatchProcess(Common.Processing.ProcessResult.Success);
                        break;

                    case AnalyzeFeedback.Error:
                        ReceivedFrames.Add(e.Frame);
                        FinishingBatchProcess(Common.Processing.ProcessResult.Error);
                        break;

                    case AnalyzeFeedback.FunctionNotImplemented:
                        ReceivedFrames.Add(e.Frame);
                        FinishingBatchProcess(Common.Processing.ProcessResult.Canceled);
                        break;

                    case AnalyzeFeedback.RedundanceError:
                        ReceivedFrames.Add(e.Frame);
                        FinishingBatchProcess(Common.Processing.ProcessResult.Canceled);
                        break;
                }
            }
            catch (Exception)
            {
                // An exception from the analysis ends the command with Error.
                FinishingBatchProcess(Common.Processing.ProcessResult.Error);
            }
        }

        private void OnErrorOccured(object sender, FrameErrorArgs e)
        {
            // Errors about frames of other commands are ignored.
            if (IsFrameForThisCommand(e.Frame))
            {
                FinishingBatchProcess(Common.Processing.ProcessResult.Error);
            }
        }

        #endregion
    }
}

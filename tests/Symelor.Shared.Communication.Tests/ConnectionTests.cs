/*
 * Runs single-command jobs through the communication stack over an in-memory driver, checking
 * answers, retries, resends, fire-and-forget sends and cancellation. ModelDriver records each
 * outgoing buffer in Sent and, when Answers is on, queues a reply that ReadBuffer hands back whole
 * on the next read. LengthFrameHandler puts a length byte in front of each payload on the way out,
 * cuts the received bytes at their length bytes, and strips that byte before ByteCommand sees a
 * frame. ByteCommand sends one frame with a 200 ms receive timeout and 2 retries and takes byte 1
 * of the reply as its result. Each test builds its own driver, device and connection, so nothing
 * is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Drivers;
using Xunit;

namespace Symelor.Shared.Communication.Tests
{
    /// <summary>
    /// A job with one command goes through Job, BatchProcessManager, DeviceConnection, a frame
    /// handler that wraps frames in a length byte, and a DeviceBase/DriverBase pair whose device
    /// model answers each request with its command byte and the data byte plus one.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void CommandIsAnsweredOverTheConnection()
        {
            // Answers makes the driver queue a reply for every frame it is sent.
            var driver = new ModelDriver { Answers = true };
            using (var connection = new LengthConnection(new ModelDevice(driver)))
            {
                Assert.True(connection.Connect());
                Assert.Equal(ConnectionState.Connected, connection.State);

                // Sends payload 0x21 0x41; the driver answers 0x02 0x21 0x42, unwrapping leaves
                // 0x21 0x42, and AnalyzeFrame reads 0x42.
                var command = new ByteCommand(0x21, 0x41);
                var job = new Job(connection);
                job.AddTask(command);
                job.ExecuteSynchronized(TimeSpan.FromSeconds(10));

                Assert.Equal(ProcessResult.Success, job.BatchResult);
                Assert.Equal(ProcessResult.Success, command.BatchResult);
                Assert.Equal(0x42, command.CommandResultValue);
                // The frame on the wire is the payload with its length byte 0x02 in front.
                Assert.Equal(new byte[] { 0x02, 0x21, 0x41 }, driver.Sent.Single());
            }
        }

        [Fact]
        public void SilentDeviceGivesRetriesThenTheCommandsTimeout()
        {
            // No replies are queued, so every receive timeout of the frame runs out.
            var driver = new ModelDriver { Answers = false };
            using (var connection = new LengthConnection(new ModelDevice(driver)))
            {
                Assert.True(connection.Connect());

                var command = new ByteCommand(0x21, 0x41);
                var job = new Job(connection);
                job.AddTask(command);
                job.ExecuteSynchronized(TimeSpan.FromSeconds(10));

                // One send and two retries, then the frame's timeout ends the command itself,
                // long before the job's own timeout or the connection's watchdog.
                Assert.Equal(3, driver.Sent.Count);
                Assert.Equal(ProcessResult.Error, command.BatchResult);
                Assert.Equal(ProcessResult.Error, job.BatchResult);
            }
        }

        /// <summary>
        /// With the length check on, a too-short reply makes the frame be resent, and the full
        /// reply read with it in the same buffer still completes the command.
        /// </summary>
        [Fact]
        public void ReplyAfterATooShortOneInTheSameBufferCompletesTheCommand()
        {
            // Each answer is preceded by the short frame 0x01 0x00, so one read returns 01 00 02
            // 21 42.
            var driver = new ModelDriver { Answers = true, ShortReplyFirst = true };
            // Minimum 3 matches the full 3-byte reply, while the short frame has only 2 bytes.
            using (var connection = new LengthConnection(new ModelDevice(driver), minFrameDataLength: 3))
            {
                Assert.True(connection.Connect());

                var command = new ByteCommand(0x21, 0x41);
                var job = new Job(connection);
                job.AddTask(command);
                job.ExecuteSynchronized(TimeSpan.FromSeconds(10));

                Assert.Equal(ProcessResult.Success, command.BatchResult);
                Assert.Equal(0x42, command.CommandResultValue);
            }
        }

        /// <summary>
        /// A handler layered over another raises FrameSent once per frame, with the frame as it
        /// went onto the wire.
        /// </summary>
        [Fact]
        public void LayeredHandlerRaisesFrameSentOnceTheFrameIsOnTheWire()
        {
            // The device is opened directly, without a connection, so only the two handlers sit
            // above it.
            var device = new ModelDevice(new ModelDriver());
            Assert.True(device.Open());
            var sent = new List<byte[]>();
            using (var onWire = new ManualResetEvent(false))
            using (var handler = new UpperFrameHandler(new LengthFrameHandler(device) { FrameControlling = FrameControlling.SendUnControlled }))
            {
                // FrameControlling is set on both the inner and the outer handler.
                handler.FrameControlling = FrameControlling.SendUnControlled;
                handler.FrameSent += (sender, e) =>
                {
                    sent.Add(e.Frame.FrameData.ToArray());
                    // A 3-byte frame is the wrapped one, 0x02 0x21 0x41, as it went onto the wire;
                    // the 2-byte payload alone does not set the event.
                    if (e.Frame.FrameData.Count == 3)
                    {
                        onWire.Set();
                    }
                };
                handler.SendFrame(new Frame(new List<byte> { 0x21, 0x41 }));

                Assert.True(onWire.WaitOne(TimeSpan.FromSeconds(5)));
                // Exactly one FrameSent for the one frame sent.
                Assert.Equal(new[] { new byte[] { 0x02, 0x21, 0x41 } }, sent);
            }
            // Closed after the handler is disposed, since the handler uses the device.
            device.Close();
        }

        /// <summary>
        /// A job built without a connection runs its tasks on the one given to Execute.
        /// </summary>
        [Fact]
        public void JobRunsItsTasksOnTheConnectionGivenToExecute()
        {
            using (var connection = new LengthConnection(new ModelDevice(new ModelDriver { Answers = true })))
            {
                Assert.True(connection.Connect());

                var command = new ByteCommand(0x21, 0x41);
                // Built without a connection; the connection comes only with ExecuteSynchronized.
                var job = new Job();
                job.AddTask(command);
                job.ExecuteSynchronized(connection, TimeSpan.FromSeconds(10));

                Assert.Equal(ProcessResult.Success, job.BatchResult);
                Assert.Equal(0x42, command.CommandResultValue);
            }
        }

        /// <summary>
        /// A fire-and-forget command whose frame goes out uncontrolled finishes once it is sent.
        /// </summary>
        [Fact]
        public void FireAndForgetCommandFinishesOnceSent()
        {
            var driver = new ModelDriver { Answers = false };
            // Frames go out uncontrolled, and the driver never answers.
            using (var connection = new LengthConnection(new ModelDevice(driver), FrameControlling.SendUnControlled))
            {
                Assert.True(connection.Connect());

                // With no reply possible, Success here can only come from the send alone.
                var command = new ByteCommand(0x21, 0x41) { ProcessType = ProcessType.ProcessAndForget };
                var job = new Job(connection);
                job.AddTask(command);
                job.ExecuteSynchronized(TimeSpan.FromSeconds(5));

                Assert.Equal(ProcessResult.Success, command.BatchResult);
                Assert.Equal(ProcessResult.Success, job.BatchResult);
                // A single send shows no retries were made for the uncontrolled frame.
                Assert.Single(driver.Sent);
            }
        }

        /// <summary>
        /// A command cancelled before it was started still reports Executed to its listener.
        /// </summary>
        [Fact]
        public void CommandCancelledBeforeItStartsReportsExecuted()
        {
            // The command belongs to no job and no connection.
            var command = new ByteCommand(0x21, 0x41);
            var result = ProcessResult.Undefined;
            using (var executed = new ManualResetEvent(false))
            {
                command.Executed += (sender, e) => { result = e.Data; executed.Set(); };
                command.Cancel();

                Assert.True(executed.WaitOne(TimeSpan.FromSeconds(5)));
                Assert.Equal(ProcessResult.Aborted, result);
            }
        }

        /// <summary>
        /// Driver model: SendDataInternal records each buffer and queues an answer, and ReadBuffer
        /// drains the queue; both run under a lock on _replies, so a read never sees a half-queued
        /// answer.
        /// </summary>
        private sealed class ModelDriver : DriverBase
        {
            private readonly Queue<byte> _replies = new Queue<byte>();

            public bool Answers { get; set; }

            /// <summary>
            /// Puts a reply one data byte short in front of each answer.
            /// </summary>
            public bool ShortReplyFirst { get; set; }

            public List<byte[]> Sent { get; } = new List<byte[]>();

            protected override bool OpenInternal() => true;

            protected override void CloseInternal()
            {
            }

            protected override void SendDataInternal(List<byte> data)
            {
                lock (_replies)
                {
                    Sent.Add(data.ToArray());
                    if (Answers)
                    {
                        if (ShortReplyFirst)
                        {
                            _replies.Enqueue(0x01);
                            _replies.Enqueue(0x00);
                        }
                        // The buffer here is the wrapped frame, so data[1] is the command and
                        // data[2] the data byte; for example, 02 21 41 is answered 02 21 42, and a
                        // data byte of 0xFF wraps to 0x00.
                        foreach (var b in new byte[] { 0x02, data[1], (byte)(data[2] + 1) })
                        {
                            _replies.Enqueue(b);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns everything queued so far in one list, or an empty list when nothing is
            /// queued.
            /// </summary>
            protected override List<byte> ReadBuffer()
            {
                lock (_replies)
                {
                    var data = _replies.ToList();
                    _replies.Clear();
                    return data;
                }
            }
        }

        private sealed class ModelDevice : DeviceBase
        {
            public ModelDevice(IDriver driver) : base(driver)
            {
            }

            public override string Name => "model";
        }

        /// <summary>
        /// Frames go out as a length byte plus the payload; replies are cut at their length byte.
        /// </summary>
        private sealed class LengthFrameHandler : DeviceFrameHandler
        {
            public LengthFrameHandler(IDevice device) : base(device)
            {
            }

            /// <summary>
            /// ReceiveTimeout and Retries are copied, so the command's 200 ms and 2 retries still
            /// apply to the wrapped frame.
            /// </summary>
            protected override IFrame WrapFrame(IFrame frame)
            {
                var data = new List<byte> { (byte)frame.FrameData.Count };
                data.AddRange(frame.FrameData);
                return new Frame(data) { ReceiveTimeout = frame.ReceiveTimeout, Retries = frame.Retries };
            }

            protected override IFrame UnwrapFrame(IFrame frame)
            {
                // Drops the length byte, so commands see only command and data bytes.
                return new Frame(frame.FrameData.Skip(1).ToList());
            }

            protected override IList<IFrame> AnalyzeReceivedDataBuffer()
            {
                var frames = new List<IFrame>();
                // A frame is complete once the buffer holds its length byte plus that many bytes;
                // for example, 02 21 stays buffered until 42 arrives, and any leftover waits for
                // the next call.
                while (RxDataBuffer.Count > 0 && RxDataBuffer.Count > RxDataBuffer[0])
                {
                    var length = RxDataBuffer[0] + 1;
                    frames.Add(new Frame(RxDataBuffer.Take(length).ToList()));
                    RxDataBuffer.RemoveRange(0, length);
                }
                return frames;
            }
        }

        /// <summary>
        /// Adds nothing to FrameHandler; it only layers a second handler over LengthFrameHandler.
        /// </summary>
        private sealed class UpperFrameHandler : FrameHandler
        {
            public UpperFrameHandler(IFrameHandler frameHandler) : base(frameHandler)
            {
            }
        }

        private sealed class LengthConnection : DeviceConnection
        {
            /// <summary>
            /// The length check is on only when a minimum above zero is given; 0 leaves it off.
            /// </summary>
            public LengthConnection(IDevice device, FrameControlling frameControlling = FrameControlling.SendControlled, int minFrameDataLength = 0)
                : base(new LengthFrameHandler(device)
                {
                    FrameControlling = frameControlling,
                    IsFrameDataLenghtCheckEnabled = minFrameDataLength > 0,
                    MinFrameDataLenght = minFrameDataLength
                }, TimeSpan.FromSeconds(30))
            {
            }
        }

        private sealed class ByteCommand : Command<byte>
        {
            private readonly byte _command;

            public ByteCommand(byte command, byte data)
            {
                _command = command;
                // The command's only frame: 200 ms per receive and 2 retries, three sends in all
                // when no answer comes.
                AddFrame(new Frame(new List<byte> { command, data }) { ReceiveTimeout = TimeSpan.FromMilliseconds(200), Retries = 2 });
            }

            /// <summary>
            /// Frames for another command are passed over with WaitNext; a matching frame finishes
            /// the command, and its data byte becomes the result.
            /// </summary>
            protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
            {
                if (!IsFrameForThisCommand(receivedFrame))
                {
                    return AnalyzeFeedback.WaitNext;
                }
                CommandResultValue = receivedFrame.FrameData[1];
                return AnalyzeFeedback.Finished;
            }

            /// <summary>
            /// After unwrapping, byte 0 is the command byte the driver echoed back.
            /// </summary>
            protected override bool IsFrameForThisCommand(IFrame frame)
            {
                return frame.FrameData[0] == _command;
            }
        }
    }
}

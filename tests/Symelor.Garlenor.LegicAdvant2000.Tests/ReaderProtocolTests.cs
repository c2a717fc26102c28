/*
 * Drives reader commands and tasks through a Job on a ReaderConnection against a DeskReaderStub,
 * then checks both the task results and the raw requests the reader recorded. Reader and Segment
 * build the card the reader holds. Run connects, queues the tasks in argument order, executes them
 * synchronously and disposes the connection before handing back the job. Two tests check framing
 * with no connection: one calls Wrap and Unwrap directly, the other feeds raw bytes to a frame
 * handler subclass. Tests that split data into pieces pick the matching requests out of
 * reader.Requests by their first byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Drivers;
using Symelor.Stubs.CardReader;
using Xunit;

namespace Symelor.Garlenor.LegicAdvant2000.Tests
{
    /// <summary>
    /// The 014 commands and tasks run as the program runs them: in a Job on a DeviceConnection whose
    /// frame handler is the LegicAdvant2000FrameHandler, talking to the desk reader stand-in.
    /// </summary>
    public class ReaderProtocolTests
    {
        /// <summary>
        /// Card UID used by every Reader() card; the ReadTask, WriteTask, FormatTask and
        /// GetFreeSpaceTask tests address the card by this same value.
        /// </summary>
        private static readonly byte[] Uid = { 0x11, 0x22, 0x33, 0x44 };
        /// <summary>
        /// Stamp of the segment the read and write tests look for; other segments get a different
        /// stamp so the task must pick by stamp, not by position.
        /// </summary>
        private static readonly byte[] Stamp = { 0x06, 0xF0 };

        /// <summary>
        /// Connection whose frame handler wraps the given device, with a 16 second timeout.
        /// </summary>
        private sealed class ReaderConnection : DeviceConnection
        {
            public ReaderConnection(IDevice device) : base(new LegicAdvant2000FrameHandler(device), TimeSpan.FromSeconds(16))
            {
            }
        }

        /// <summary>
        /// Builds a reader holding one ISO 14443A card with the shared UID and ATC_AFS file system;
        /// segments are appended in argument order, so reader.Card.Segments[i] is the i-th
        /// argument.
        /// </summary>
        private static DeskReaderStub Reader(params StubSegment[] segments)
        {
            var card = new StubCard { RfStandard = (byte)TxpRfStandard.Iso14443A, Uid = Uid, FileSystemVersion = (byte)FileSystemVersion.ATC_AFS };
            card.Segments.AddRange(segments);
            return new DeskReaderStub(card);
        }

        /// <summary>
        /// Segment data is 0, 1, 2 … cast to byte, so it wraps after 255; the known pattern lets
        /// tests compare read data against the card.
        /// </summary>
        private static StubSegment Segment(LegicSegmentType type, byte[] stamp, int length)
        {
            return new StubSegment { Type = (byte)type, FunctionLevel = 1, Stamp = stamp, Data = Enumerable.Range(0, length).Select(i => (byte)i).ToList() };
        }

        /// <summary>
        /// The connection is disposed on return, so only result values and the job's BatchResult
        /// remain usable; a card's state stays in the reader across several Run calls.
        /// </summary>
        private static Job Run(DeskReaderStub reader, params BatchProcess[] tasks)
        {
            using (var connection = new ReaderConnection(reader))
            {
                // A failed connect stops the test here rather than letting the job time out.
                Assert.True(connection.Connect());
                var job = new Job(connection);
                foreach (var task in tasks)
                {
                    job.AddTask(task);
                }

                // Blocks until every queued task has finished or the 16 seconds pass.
                job.ExecuteSynchronized(TimeSpan.FromSeconds(16));
                return job;
            }
        }

        [Fact]
        public void Frame_is_length_payload_and_xor_of_both()
        {
            var frame = new Frame();
            frame.FrameData.AddRange(new byte[] { 0x02, 0x00, 0x00, 0x00, 0x00 });

            // Worked example: payload 02 00 00 00 00 gets length 0x06 (five payload bytes plus the
            // check byte) in front and 0x06 XOR 0x02 = 0x04 behind.
            var wrapped = LegicAdvant2000Framing.Wrap(frame);

            Assert.Equal(new byte[] { 0x06, 0x02, 0x00, 0x00, 0x00, 0x00, 0x04 }, wrapped.FrameData);
            Assert.Equal(frame.FrameData, LegicAdvant2000Framing.Unwrap(wrapped).FrameData);
        }

        /// <summary>
        /// Exposes the handler's protected receive buffer and frame search; the reader passed to
        /// the base constructor only satisfies it and sends nothing.
        /// </summary>
        private sealed class BufferedFrames : LegicAdvant2000FrameHandler
        {
            public BufferedFrames() : base(new DeskReaderStub(new StubCard()))
            {
            }

            public IList<IFrame> Receive(params byte[] data)
            {
                RxDataBuffer.AddRange(data);
                // Frames come back still wrapped, with length and check byte, as the next test
                // asserts.
                return AnalyzeReceivedDataBuffer();
            }

            /// <summary>
            /// Bytes still waiting in the receive buffer after a search.
            /// </summary>
            public int Left => RxDataBuffer.Count;
        }

        [Fact]
        public void Frame_after_a_stray_byte_is_found_and_the_stray_byte_dropped()
        {
            var handler = new BufferedFrames();

            // 03 14 00 17 is a valid frame: length 3 covers two payload bytes and the check byte,
            // and 0x03 ^ 0x14 ^ 0x00 = 0x17; the leading 0x00 comes before it.
            var frames = handler.Receive(0x00, 0x03, 0x14, 0x00, 0x17);

            Assert.Equal(new byte[] { 0x03, 0x14, 0x00, 0x17 }, Assert.Single(frames).FrameData);
            // Nothing is left buffered, so the stray byte was discarded, not kept for a later
            // search.
            Assert.Equal(0, handler.Left);
        }

        [Fact]
        public void GetStatus_reads_the_status_frame()
        {
            var task = new GetStatusTask();

            var job = Run(Reader(), task);

            Assert.Equal(ProcessResult.Success, job.BatchResult);
            Assert.Equal(StatusState.Ok, task.TaskResultValue.StatusState);
            Assert.Equal(SmState.SysOk, task.TaskResultValue.SmState);
            Assert.Equal(StatusTxpState.Txp_Iso15693_Iso14443A_InsideContactless, task.TaskResultValue.StatusTxpState);
        }

        [Fact]
        public void SearchTxp_lists_the_card_in_the_field()
        {
            var task = new SearchTxpTask();

            Run(Reader(), task);

            var found = Assert.Single(task.TaskResultValue);
            Assert.Equal(TxpRfStandard.Iso14443A, found.TxpRfStandard);
            Assert.Equal(Uid, found.UID.Value);
        }

        [Theory]
        [InlineData(new byte[] { 0, 0, 0, 0 }, PasswordUnlockState.ValidPassword)]
        [InlineData(new byte[] { 1, 2, 3, 4 }, PasswordUnlockState.InvalidPassword)]
        public void Unlock_reports_whether_the_password_matched(byte[] password, PasswordUnlockState expected)
        {
            var command = new UnlockCommand(password);

            Run(Reader(), command);

            Assert.Equal(ProcessResult.Succeeded, command.BatchResult);
            Assert.Equal(expected, command.Result);
        }

        [Fact]
        public void Command_answered_by_a_locked_status_fails_with_that_status()
        {
            var reader = Reader();
            // A locked reader answers with a locked status, which the command must surface as
            // failure.
            reader.IsLocked = true;
            var command = new SetPasswordCommand(new byte[] { 1, 2, 3, 4 });

            Run(reader, command);

            Assert.Equal(ProcessResult.Failed, command.BatchResult);
            Assert.Equal(SmState.SmLocked, command.Status.SmState);
        }

        [Fact]
        public void MasterTimeout_set_then_read_back_in_one_job()
        {
            var reader = Reader();
            var set = new SetParameterMasterTimeoutTask(TimeSpan.FromHours(3));
            var get = new GetParameterMasterTimeoutTask();

            // Tasks run in AddTask order, so the set request is reader.Requests[0] and the get
            // reads back the value just stored.
            var job = Run(reader, set, get);

            Assert.Equal(ProcessResult.Success, job.BatchResult);
            Assert.Equal(new byte[] { 0xB5, (byte)Oid.MasterTimeout, 0x01, 0x00, 0x01, 0x04, 0x00, 0xB4, 0x00, 0x00 }, reader.Requests[0]);
            Assert.Equal(SetParameterState.Ok, set.TaskResultValue);
            Assert.Equal(TimeSpan.FromHours(3), get.TaskResultValue.Timeout);
        }

        [Fact]
        public void SerialNumber_and_versions_are_read_from_the_system_info()
        {
            var serial = new GetSerialNumberTask();
            var versions = new GetVersionsTask();

            Run(Reader(), serial, versions);

            Assert.Equal(123456u, serial.TaskResultValue);
            Assert.Equal("2.1.0.5", versions.TaskResultValue.SoftwareVersion.ToString());
            Assert.Equal("1.0.0.2", versions.TaskResultValue.HardwareVersion.ToString());
            Assert.Equal("1.2.0.0", versions.TaskResultValue.BootloaderVersion.ToString());
        }

        [Theory]
        [InlineData(0, new[] { 200, 200, 50 })]
        [InlineData(10, new[] { 200, 200, 40 })]
        [InlineData(300, new[] { 150 })]
        public void Read_of_a_found_segment_takes_it_from_the_offset_in_200_byte_pieces(int offset, int[] pieces)
        {
            // The first segment has a different stamp and only 10 bytes, so a read that took the
            // first segment would fail the data check.
            var reader = Reader(Segment(LegicSegmentType.CommonData, new byte[] { 0x01 }, 10), Segment(LegicSegmentType.CommonData, Stamp, 450));
            var task = new ReadTask(TxpRfStandard.Iso14443A, new UID(Uid), Stamp.ToList(), (ushort)offset);

            Run(reader, task);

            Assert.Equal(ProcessResult.Success, task.BatchResult);
            Assert.Equal(reader.Card.Segments[1].Data.Skip(offset), task.TaskResultValue);
            // Requests starting with 0xC0 are the reads; byte 7 is the piece length. Worked
            // example for offset 10: 450 - 10 = 440 bytes give 200, 200 and 40.
            Assert.Equal(pieces, reader.Requests.Where(r => r[0] == 0xC0).Select(r => (int)r[7]));
        }

        [Fact]
        public void Write_of_a_found_segment_puts_each_piece_at_its_address()
        {
            var reader = Reader(Segment(LegicSegmentType.Standard, Stamp, 450));
            // Values 255 - i % 256 differ from Segment's initial 0, 1, 2 … pattern, so the final
            // equality proves every one of the 450 bytes was written across several pieces.
            var data = Enumerable.Range(0, 450).Select(i => (byte)(255 - i % 256)).ToList();
            var task = new WriteTask(TxpRfStandard.Iso14443A, new UID(Uid), Stamp.ToList(), data);

            Run(reader, task);

            Assert.Equal(ProcessResult.Success, task.BatchResult);
            Assert.Equal(WriteState.Ok, task.TaskResultValue);
            Assert.Equal(data, reader.Card.Segments[0].Data);
        }

        [Fact]
        public void Format_of_a_card_without_segments_succeeds()
        {
            var task = new FormatTask(TxpRfStandard.Iso14443A, new UID(Uid));

            Run(Reader(), task);

            Assert.Equal(ProcessResult.Success, task.BatchResult);
            Assert.True(task.TaskResultValue);
        }

        [Fact]
        public void FreeSpace_is_the_storage_size_less_every_segment()
        {
            var reader = Reader(Segment(LegicSegmentType.Standard, Stamp, 100), Segment(LegicSegmentType.Standard, new byte[] { 0x07 }, 50));
            var task = new GetFreeSpaceTask(TxpRfStandard.Iso14443A, new UID(Uid));

            Run(reader, task);

            // Each segment takes its data plus its stamp: 100 + 2 = 102 and 50 + 1 = 51, taken
            // from 1024 bytes of storage.
            Assert.Equal(1024 - 102 - 51, task.TaskResultValue);
        }

        [Fact]
        public void Media_found_by_GetMedia_is_read_through_its_transponder()
        {
            var reader = Reader(Segment(LegicSegmentType.CommonData, Stamp, 30));
            var getMedia = new GetMediaTask();
            Run(reader, getMedia);
            var media = getMedia.TaskResultValue;
            // GetMedia reports the UID byte-reversed against the card's Uid.
            Assert.Equal(Uid.Reverse(), media.SelectedTransponder.Uid.Value);

            // The second Run is a new connection; the transponder found by the first job is enough
            // to address the card.
            var read = new ReadTask(media.SelectedTransponder, Stamp.ToList());
            Run(reader, read);

            Assert.Equal(reader.Card.Segments[0].Data, read.TaskResultValue);
        }

        [Fact]
        public void Firmware_from_a_zip_is_sent_in_128_byte_packages_then_the_reader_is_reset()
        {
            // 300 bytes, so the image needs two full 128 byte packages and a shorter one.
            var image = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (var entry = zip.CreateEntry("reader.bin").Open())
            {
                entry.Write(image, 0, image.Length);
            }

            var reader = Reader();
            var task = new FirmwareDownloadTask(Baudrate.Baud115200, file);
            // The file is deleted before the job runs, so the task must have loaded the image when
            // constructed.
            File.Delete(file);

            var job = Run(reader, task);

            Assert.Equal(ProcessResult.Success, job.BatchResult);
            Assert.True(task.TaskResultValue);
            Assert.Equal(image, reader.Firmware);
            // Requests starting with 0xBE are packages; the length less the command byte is the
            // package size. 300 = 128 + 128 + 44, and a zero-length package follows the last data.
            Assert.Equal(new[] { 128, 128, 44, 0 }, reader.Requests.Where(r => r[0] == 0xBE).Select(r => r.Length - 1));
        }
    }
}

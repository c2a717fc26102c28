/*
 * Drives the BelreTix reader end to end. Each test builds a DeskReaderStub holding one card and
 * serves it through a DeskReaderServer on a loopback port. It names that port in the
 * FTD2XX_STUB_DEVICES environment variable and lets the BelreTixConnectionManager singleton find
 * and connect the one listed device. The BelreTixController singleton then reads, writes, formats
 * or updates. Because both singletons outlive a test, Dispose clears the card configuration,
 * disconnects, empties the device list and stops the server. The attribute in SystemCardTests.cs
 * turns off parallel runs, and SystemCardTests reuses this setup through the internal members.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Garlenor.BelreTix.Controller;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Drivers;
using Symelor.Stubs.CardReader;
using Xunit;

namespace Symelor.Garlenor.BelreTix.Tests
{
    /// <summary>
    /// The reader as the program reaches it: BelreTixConnectionManager in its alternative mode finds
    /// the B-Net 91 07 among the FTDI USB devices (FTD2XX.dll stand-in), connects it, and the
    /// BelreTixController drives it. The device's bytes go over loopback TCP to the desk reader
    /// stand-in. One class: the manager and the controller are singletons.
    /// </summary>
    public sealed class BelreTixReaderTests : IDisposable
    {
        /// <summary>
        /// One counter for the card UID's last byte and the device serial; Interlocked keeps each
        /// increment unique even across threads. The (byte) cast wraps, so after 256 increments the
        /// last UID byte starts over.
        /// </summary>
        private static int _Serial;

        /// <summary>
        /// Runs once, before the first instance is built, so the manager is in alternative mode
        /// before any Connect.
        /// </summary>
        static BelreTixReaderTests()
        {
            BelreTixConnectionManager.IsInAlternativeMode = true;
        }

        public BelreTixReaderTests()
        {
            // Each test has a card of its own, so the controller never takes it for the card it cached.
            Uid = new byte[] { 0x11, 0x22, 0x33, (byte)Interlocked.Increment(ref _Serial) };
            // An ISO 14443A card with an ATC_AFS file system and 4096 bytes of application
            // storage; tests add segments to Card.Segments before they connect.
            Reader = new DeskReaderStub(new StubCard { RfStandard = (byte)TxpRfStandard.Iso14443A, Uid = Uid, FileSystemVersion = (byte)FileSystemVersion.ATC_AFS, ApplicationStorageSize = 4096 });
            Server = new DeskReaderServer(Reader);
        }

        private byte[] Uid { get; }

        internal DeskReaderStub Reader { get; }

        private DeskReaderServer Server { get; }

        private static BelreTixConnectionManager Manager => BelreTixConnectionManager.Instance;

        private static BelreTixController Controller => BelreTixController.Instance;

        public void Dispose()
        {
            // Configuration and connection live on the singletons, so they are reset here or the
            // next test would start with them.
            Controller.LegicCardConfiguration = null;
            Manager.ReaderConnection?.Disconnect();
            // A null value removes the variable, so no device stays listed once this test ends.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
            // The server is disposed last, after the connection that talks to it is closed.
            Server.Dispose();
        }

        /// <summary>
        /// Names the reader, at the desk reader stand-in's port, in the FTDI stand-in's device list and
        /// connects it; returns once the connection reached Connected or gave up.
        /// </summary>
        internal BelreTixConnection Connect()
        {
            return Connect(connection => connection.State == ConnectionState.Connected);
        }

        private BelreTixConnection Connect(Func<BelreTixConnection, bool> isDone)
        {
            // Each call names a device with a new serial, BT plus six digits, e.g. BT000005; the
            // serial never repeats within a run.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", $"18D9,01A0,BT{Interlocked.Increment(ref _Serial):D6},B-Net 91 07,{Server.Port}");

            // Single throws unless exactly one device is listed, so a leftover entry from another
            // test fails here.
            IDevice device = Manager.AvailableUsbDevices.Single();
            Manager.ConnectUsbAlternative(device);

            var connection = Manager.ReaderConnection;
            // SpinUntil returns false after 20 seconds and its result is ignored; callers check
            // the state themselves. isDone lets a test stop at Locked or at the first request
            // instead of Connected.
            SpinWait.SpinUntil(() => isDone(connection), TimeSpan.FromSeconds(20));
            return connection;
        }

        [Fact]
        public void Connect_unlocks_and_sets_the_reader_up()
        {
            var connection = Connect();

            Assert.Equal(ConnectionState.Connected, connection.State);
            Assert.True(Manager.IsConnected);
            Assert.Equal(UnlockState.Unlocked, connection.UnlockState);
            // The software version is read from the reader while connecting.
            Assert.Equal("2.1.0.5", connection.SystemVersions.SoftwareVersion.ToString());
            // The options are written back by a job of their own: LEGIC RF on, 28 ppU modulation for
            // ISO 14443A and ISO 15693, full power.
            Assert.True(SpinWait.SpinUntil(() => Reader.Requests.ToArray().Any(r => r[0] == 0xB5 && r[1] == (byte)Oid.RfidOptions), TimeSpan.FromSeconds(20)));
            // The stub keeps written parameters under DeskReaderStub.Key of the OID and index 1;
            // all five bytes must match.
            Assert.Equal(new byte[] { 0x90, 0xB0, 0x80, 0x00, 0x00 }, Reader.Parameters[DeskReaderStub.Key((byte)Oid.RfidOptions, 1)]);

            // Closed, the link reports Disconnected, so a later auto-connect opens it again.
            connection.Disconnect();
            Assert.True(SpinWait.SpinUntil(() => connection.State == ConnectionState.Disconnected, TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void Card_on_the_reader_is_reported_by_MediaChanged()
        {
            Connect();
            // The event may come on another thread; the BlockingCollection hands each Media to the
            // test, and TryTake waits up to 20 seconds for the first.
            var changed = new BlockingCollection<Media>();
            EventHandler<MediaChangedEventArgs> handler = (s, e) => changed.Add(e.Media);

            Controller.MediaChanged += handler;
            try
            {
                Assert.True(changed.TryTake(out Media media, TimeSpan.FromSeconds(20)));
                // The controller reports the UID in reverse byte order: card 11 22 33 05 comes
                // back as 05 33 22 11.
                Assert.Equal(Uid.Reverse(), media.Uid.Value);
                // This card, with ATC_AFS and 4096 bytes of storage, is reported as Legic4k.
                Assert.Equal(MediaTechnology.Legic4k, media.Technology);
            }
            finally
            {
                // The controller is a singleton, so the handler is removed here and does not
                // outlive this test.
                Controller.MediaChanged -= handler;
            }
        }

        [Fact]
        public void CardLink_written_to_its_segment_reads_back()
        {
            var stamp = new byte[] { 0x06, 0xF0 };
            // The write below uses stamp 06 F0 and reaches this segment, whose stamp 06 F0 00 20
            // starts with it; 192 zero bytes give the card link room.
            Reader.Card.Segments.Add(new StubSegment { Type = (byte)LegicSegmentType.Standard, FunctionLevel = 1, Stamp = new byte[] { 0x06, 0xF0, 0x00, 0x20 }, Data = new byte[192].ToList() });
            Connect();
            Controller.LegicCardConfiguration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(stamp.ToList());
            byte[] cardLink = new CardLinkService(DataStructureType.CardLinkService) { AdministrationDomain = 7 }.Serialize();

            // WriteSerializedData returns 0 when the write went through.
            Assert.Equal(0, Controller.WriteSerializedData(null, (byte)DataStructureType.CardLinkService, stamp, 0, cardLink, null, null));

            // The bytes are checked twice: in the first bytes of the stub's segment and through a
            // read by the controller.
            Assert.Equal(cardLink, Reader.Card.Segments[0].Data.Take(cardLink.Length));
            Assert.Equal(cardLink, Controller.ReadSerializedData(null, (byte)DataStructureType.CardLinkService, stamp, 0, null));
        }

        [Fact]
        public void Card_with_a_short_AdvantID_segment_is_reported_without_a_card_ID_before_the_timeout()
        {
            var stamp = new List<byte> { 0x06, 0xF0, 0x05 };
            // The segment holds only 3 data bytes.
            Reader.Card.Segments.Add(new StubSegment { Type = (byte)LegicSegmentType.Standard, FunctionLevel = 1, Stamp = stamp.ToArray(), Data = new byte[3].ToList() });
            Connect();
            // A configuration with just this AdvantID segment and no CRC check, together with the
            // Legic4kAdvisTransponder technology, is the setup GetMedia reads against.
            Controller.LegicCardConfiguration = new LegicCardConfiguration { Segments = new List<BaseSegmentType> { new AdvantIDSegment { StampData = stamp, CrcType = CrcType.NoCrcCheck } } };
            Controller.LegicCommunicationTechnology = CommunicationTechnology.Legic4kAdvisTransponder;
            try
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                Media media = Controller.GetMedia();

                // The short read ends the card-ID lookup at once, not at the job's timeout.
                Assert.True(watch.Elapsed < BelreTixConnection.Timeout);
                Assert.Equal(Uid.Reverse(), media.Uid.Value);
                Assert.Null(media.CID);
            }
            finally
            {
                // The technology is a setting of the singleton; 0 puts it back for the tests that
                // follow.
                Controller.LegicCommunicationTechnology = 0;
            }
        }

        [Fact]
        public void Firmware_download_sends_every_package_and_ends_with_the_reset_answer()
        {
            var connection = Connect();
            // 700 bytes of i*13 truncated to a byte, e.g. index 20 gives 260, stored as 4.
            var image = Enumerable.Range(0, 700).Select(i => (byte)(i * 13)).ToArray();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            File.WriteAllBytes(file, image);
            var task = new FirmwareDownloadTask(Baudrate.Baud115200, file);
            // The file is deleted before the job runs, so the download must work from bytes the
            // task already holds.
            File.Delete(file);

            var job = connection.CreateJob();
            job.AddTask(task);
            // Runs the job on this thread and waits up to BelreTixConnection.Timeout.
            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            Assert.Equal(ProcessResult.Processed, job.BatchResult);
            Assert.True(task.TaskResultValue);
            Assert.Equal(image, Reader.Firmware);
            // Requests starting with 0xBE carry the image: payload lengths 128 five times, then
            // 60, then 0, since 5 × 128 + 60 = 700; the empty one ends the sequence.
            Assert.Equal(new[] { 128, 128, 128, 128, 128, 60, 0 }, Reader.Requests.Where(r => r[0] == 0xBE).Select(r => r.Length - 1));
            // The very last request sent starts with 0xB7.
            Assert.Equal(0xB7, Reader.Requests.Last()[0]);
        }

        [Fact]
        public void Wrong_password_leaves_the_reader_locked_until_the_right_one_unlocks_it()
        {
            // The stub starts locked with password 01 02 03 04.
            Reader.Password = new byte[] { 1, 2, 3, 4 };
            Reader.IsLocked = true;

            // Waits until the lock state is known rather than for Connected, which a locked reader
            // does not reach.
            var connection = Connect(c => c.UnlockState != UnlockState.UnknownState);

            Assert.Equal(UnlockState.Locked, connection.UnlockState);
            Assert.False(Manager.IsConnected);
            // While the reader is locked, the controller returns no media.
            Assert.Null(Controller.GetMedia());

            Assert.Equal(UnlockState.Unlocked, connection.Unlock(new List<byte> { 1, 2, 3, 4 }));
            // The manager reports connected only some time after the unlock, so it is polled.
            Assert.True(SpinWait.SpinUntil(() => Manager.IsConnected, TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void Silent_reader_is_never_connected_and_fails_to_unlock()
        {
            // The server stops answering: requests still reach the stub, but no reply comes back.
            Server.IsSilent = true;

            // With no answer to wait for, the wait ends as soon as the stub has logged its first
            // request.
            var connection = Connect(c => Reader.Requests.Count > 0);

            Assert.Equal(UnlockState.UnknownState, connection.UnlockState);
            // With no answer, Unlock fails as ProcessFailed rather than Locked.
            Assert.Equal(UnlockState.ProcessFailed, connection.Unlock(new List<byte> { 0, 0, 0, 0 }));
            Assert.False(Manager.IsConnected);
        }

        [Fact]
        public void Card_configuration_written_to_the_card_reads_back()
        {
            var stamp = new List<byte> { 0x06, 0xF0 };
            // An IAM segment with stamp 06 F0 and no data is the card's only segment before the
            // write.
            Reader.Card.Segments.Add(new StubSegment { Type = (byte)LegicSegmentType.IAM, FunctionLevel = 1, Stamp = stamp.ToArray() });
            Connect();
            var configuration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(stamp);
            Media media = Controller.GetMedia();

            Controller.WriteLegicCardConfiguration(media, configuration, stamp);
            var read = Controller.ReadCardConfiguration(media);

            // The write added a second segment, with stamp 06 F0 F0, after the IAM segment.
            Assert.Equal(new byte[] { 0x06, 0xF0, 0xF0 }, Reader.Card.Segments[1].Stamp);
            Assert.Equal(configuration.Name, read.Name);
            // Segment types and stamps are compared in order.
            Assert.Equal(configuration.Segments.Select(x => x.GetType()), read.Segments.Select(x => x.GetType()));
            Assert.Equal(configuration.Segments.Select(x => x.StampData), read.Segments.Select(x => x.StampData));
        }

        [Fact]
        public void Master_data_added_from_a_card_is_found_and_deleted()
        {
            var stamp = new List<byte> { 0x06, 0xF0, 0x01 };
            Reader.Card.Segments.Add(new StubSegment { Type = (byte)LegicSegmentType.Standard, FunctionLevel = 1, Stamp = stamp.ToArray(), Data = new byte[16].ToList() });
            Connect();

            Assert.True(Controller.AddMasterData(null, Controller.GetMedia()));
            Assert.True(Controller.HasMasterData(stamp));
            // Assert.Single with a predicate needs exactly one valid answer and returns it; its
            // Position is what DeleteMasterData takes.
            MasterDataAnswer stored = Assert.Single(Controller.GetMasterData(), answer => answer.IsMasterDataValid);
            Assert.Equal(stamp, stored.MasterData);

            Controller.DeleteMasterData(stored.Position);

            Assert.False(Controller.HasMasterData(stamp));
        }

        [Fact]
        public void Format_removes_every_segment()
        {
            // Three segments, with stamps 06 F0 01, 06 F0 02 and 06 F0 03.
            foreach (byte last in new byte[] { 0x01, 0x02, 0x03 })
            {
                Reader.Card.Segments.Add(new StubSegment { Type = (byte)LegicSegmentType.Standard, FunctionLevel = 1, Stamp = new byte[] { 0x06, 0xF0, last }, Data = new byte[8].ToList() });
            }
            Connect();
            Media media = Controller.GetMedia();
            Assert.False(Controller.IsTransponderEmpty(media));

            Controller.Format(media);

            Assert.Empty(Reader.Card.Segments);
            Assert.True(Controller.IsTransponderEmpty(media));
        }
    }
}

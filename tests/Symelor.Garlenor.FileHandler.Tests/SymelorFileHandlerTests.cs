/*
 * Round-trips the program's file formats through SymelorFileHandler. Actuator files, key plan
 * files, tracebacks, feedback files, and LEGIC and MIFARE card configurations are serialized to
 * bytes and read back. Actuator and media files also go through JsonConverter to a temp JSON file
 * and back. CreateActuatorFile builds the actuator file several tests start from, with header,
 * user media, blacklist and cabinet lock filled in. Each test compares the values it set with what
 * was read; the last test damages a key plan file and expects deserialization to throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.Validation;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.FileHandler.Converter.Json;
using Symelor.Shared.Common.Timing;
using Xunit;

namespace Symelor.Garlenor.FileHandler.Tests
{
    public class SymelorFileHandlerTests
    {
        /// <summary>
        /// A seven-byte UID shared by user media, maintenance media, traceback and feedback
        /// entries, so each comparison has one expected value.
        /// </summary>
        private static readonly UID CardUid = new UID(new byte[] { 0x04, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 });

        private static ActuatorFile CreateActuatorFile()
        {
            var actuatorFile = new ActuatorFile();
            actuatorFile.Header.Name = "Door 1";
            actuatorFile.Header.KeyPlanName = "KP0001";
            actuatorFile.Header.Guid = new Guid("0F8FAD5B-D9CB-469F-A165-70867728950E");
            actuatorFile.Header.SerialNumber = 4711;
            actuatorFile.Header.Spc = 0x12345678;
            // 86400 × 365 = 31,536,000 seconds, the value the read header must give back.
            actuatorFile.Header.Modified = new TimeStamp(86400u * 365);
            actuatorFile.AccessMode = AccessMode.Controlled;
            actuatorFile.BoltOpenDuration = TimeSpan.FromSeconds(5);
            actuatorFile.BoltRecreationTime = TimeSpan.FromSeconds(2);
            // MasterMediaIndex is compared with (byte?)3 on read.
            actuatorFile.UserMedias.Add(new ActuatorUserMedia { Uid = CardUid, UidType = UidType.SerialNumber, TimeProfileIndex = 1, MasterMediaIndex = 3, IsOfficeIndividualActive = true });
            // The blacklist entry has its own four-byte UID and an expiry of 1,000,000 seconds.
            actuatorFile.Blacklist = new List<ActuatorBlacklistEntry>
            {
                new ActuatorBlacklistEntry { Uid = new UID(new byte[] { 1, 2, 3, 4 }), UidType = UidType.SerialNumber, Expires = new TimeStamp(1000000u) }
            };
            // The maintenance medium has the user medium's UID but BluetoothUid as its type, so
            // the read must keep the type for each entry.
            actuatorFile.CabinetLock = new ActuatorCabinetLock
            {
                MaintenanceMedias = new List<ActuatorMaintenanceMedia> { new ActuatorMaintenanceMedia { Uid = CardUid, UidType = UidType.BluetoothUid, IsCloseFunctionActivated = false } }
            };
            return actuatorFile;
        }

        [Fact]
        public void ActuatorFileIsWrittenAndReadBack()
        {
            // As the programmer download does it: the validation result is created by the call.
            ValidationResult serializationResult = null;
            var bytes = SymelorFileHandler.Serialize(CreateActuatorFile(), ref serializationResult);
            Assert.False(serializationResult.HasErrors);

            // TryDeserialize returns its validation result and hands the file out through the out
            // parameter; result.ToString() becomes the assertion message if errors are found.
            var result = SymelorFileHandler.TryDeserialize(bytes, out ActuatorFile read);

            Assert.False(result.HasErrors, result.ToString());
            Assert.Equal("Door 1", read.Header.Name);
            Assert.Equal("KP0001", read.Header.KeyPlanName);
            Assert.Equal(new Guid("0F8FAD5B-D9CB-469F-A165-70867728950E"), read.Header.Guid);
            Assert.Equal(4711u, read.Header.SerialNumber);
            Assert.Equal(0x12345678u, read.Header.Spc);
            // Modified is nullable; its TotalSeconds must come back unchanged.
            Assert.Equal(86400u * 365, read.Header.Modified.Value.TotalSeconds);
            Assert.Equal(AccessMode.Controlled, read.AccessMode);
            Assert.Equal(TimeSpan.FromSeconds(5), read.BoltOpenDuration);
            var user = Assert.Single(read.UserMedias);
            Assert.Equal(CardUid, user.Uid);
            Assert.Equal(UidType.SerialNumber, user.UidType);
            Assert.Equal(1, user.TimeProfileIndex);
            Assert.Equal((byte?)3, user.MasterMediaIndex);
            Assert.True(user.IsOfficeIndividualActive);
            var blocked = Assert.Single(read.Blacklist);
            Assert.Equal(new UID(new byte[] { 1, 2, 3, 4 }), blocked.Uid);
            Assert.Equal(1000000u, blocked.Expires.Value.TotalSeconds);
            var maintenance = Assert.Single(read.CabinetLock.MaintenanceMedias);
            Assert.Equal(CardUid, maintenance.Uid);
            Assert.Equal(UidType.BluetoothUid, maintenance.UidType);
            Assert.False(maintenance.IsCloseFunctionActivated);
            // The footer holds the SHA-1 of everything written before it.
            Assert.Equal(20, read.FileHash.Length);
        }

        [Fact]
        public void FormattedIdAfterAnEmptySlotIsReadBack()
        {
            var actuatorFile = CreateActuatorFile();
            // Section at position 1, four long, BCD, big-endian.
            var section = new ActuatorFormattedIdSection { StartPositionWithinRawData = 1, FormattedIdSectionLength = 4, Encoding = FormattedIdEncoding.BCD, BigEndian = true };
            // Slot 0 is null and slot 1 holds the configuration, so the read must keep positions
            // and not only the non-null entries.
            actuatorFile.FormattedIdConfiguration = new List<ActuatorFormattedIdConfiguration>
            {
                null,
                new ActuatorFormattedIdConfiguration { RawDataStartOffset = 0x0102, RawDataLength = 8, FormattedIdSections = new List<ActuatorFormattedIdSection> { section } }
            };

            // The overload without a ref result is used here; the values are checked, not the
            // validation result.
            SymelorFileHandler.TryDeserialize(SymelorFileHandler.Serialize(actuatorFile), out ActuatorFile read);

            Assert.Null(read.FormattedIdConfiguration[0]);
            var configuration = read.FormattedIdConfiguration[1];
            Assert.Equal(0x0102, configuration.RawDataStartOffset);
            Assert.Equal(8, configuration.RawDataLength);
            var readSection = configuration.FormattedIdSections[0];
            Assert.Equal(4, readSection.FormattedIdSectionLength);
            Assert.Equal(FormattedIdEncoding.BCD, readSection.Encoding);
            Assert.True(readSection.BigEndian);
        }

        [Fact]
        public void UnknownTagsOfAnActuatorFileAreKeptAndWrittenBack()
        {
            var bytes = SymelorFileHandler.Serialize(CreateActuatorFile());
            // An extra top-level block with a tag no table knows: tag 0x7777, one word of data.
            var extra = new byte[] { 0x77, 0x77, 0x01, 0x00, 0xCA, 0xFE, 0x77, 0x77 };

            // The extra block is appended after the end of the serialized file; the read keeps it
            // in ExtensionTags instead of refusing the file.
            SymelorFileHandler.TryDeserialize(bytes.Concat(extra).ToArray(), out ActuatorFile read);
            var tag = Assert.Single(read.ExtensionTags);
            // For a top-level block the path is just its own tag.
            Assert.Equal(new ushort[] { 0x7777 }, tag.Path);

            var written = SymelorFileHandler.Serialize(read);
            // BitConverter.ToString gives "77-77-01-00-CA-FE-77-77"; searching the hyphenated
            // strings finds the block only on byte boundaries and with its bytes in a row.
            Assert.Contains(BitConverter.ToString(extra), BitConverter.ToString(written));
        }

        [Fact]
        public void KeyPlanFileIsWrittenAndReadBack()
        {
            // KeyPlanFile takes the key plan number and the SPC.
            var bytes = SymelorFileHandler.Serialize(new KeyPlanFile("KP0001", 0x12345678));

            var result = SymelorFileHandler.TryDeserialize(bytes, out KeyPlanFile read);

            Assert.False(result.HasErrors);
            Assert.Equal("KP0001", read.KeyPlanNumber);
            Assert.Equal(0x12345678u, read.Spc);
        }

        [Fact]
        public void TracebackIsWrittenAndReadBack()
        {
            var traceback = new ActuatorTraceback();
            traceback.Header.Name = "Door 1";
            // Two entries with different event codes, technologies and times, so order and each
            // field are checked per entry.
            traceback.Entries.Add(new ActuatorTracebackEntry { EventCode = 0x10, Source = ActuatorTracebackSource.UserMedia, MediaTechnology = 2, Uid = CardUid, DateTime = new TimeStamp(5000u) });
            traceback.Entries.Add(new ActuatorTracebackEntry { EventCode = 0x11, Source = ActuatorTracebackSource.UserMedia, MediaTechnology = 1, Uid = CardUid, DateTime = new TimeStamp(6000u) });

            var result = SymelorFileHandler.TryDeserialize(SymelorFileHandler.Serialize(traceback), out ActuatorTraceback read);

            Assert.False(result.HasErrors);
            // The test set only the name; the file type reads back as Traceback.
            Assert.Equal(FileType.Traceback, read.Header.FileType);
            Assert.Equal(new byte[] { 0x10, 0x11 }, read.Entries.Select(entry => entry.EventCode));
            Assert.Equal(new byte[] { 2, 1 }, read.Entries.Select(entry => entry.MediaTechnology));
            // Times of 5000 and 6000 seconds come back in order.
            Assert.Equal(new uint[] { 5000, 6000 }, read.Entries.Select(entry => entry.DateTime.TotalSeconds));
            Assert.All(read.Entries, entry => Assert.Equal(CardUid, entry.Uid));
        }

        [Fact]
        public void TracebackKeepsAdditionalEntriesAndEntriesWithoutUid()
        {
            var traceback = new ActuatorTraceback();
            traceback.Header.Name = "Door 1";
            // The first entry carries an additional entry with sub event code 5, seven output
            // bytes and eight RFU bytes.
            traceback.Entries.Add(new ActuatorTracebackEntry
            {
                EventCode = 0x20, AdditionalEventInfo = AdditionalEventInfo.ADD_INFO_AND_SUB_EVENT_CODE, HasAdditionalEntry = true, Uid = CardUid, DateTime = new TimeStamp(5000u),
                AdditionalTracebackEntry = new ActuatorAdditionalTracebackEntry { EventCode = 0xB1, SubEventCode = 0x05, OutputBits = new byte[] { 1, 2, 3, 4, 5, 6, 7 }, RFU = new byte[8] }
            });
            // An entry whose UID was empty when it was read has no Uid.
            traceback.Entries.Add(new ActuatorTracebackEntry { EventCode = 0x21, Source = ActuatorTracebackSource.UserMedia, DateTime = new TimeStamp(6000u) });

            SymelorFileHandler.TryDeserialize(SymelorFileHandler.Serialize(traceback), out ActuatorTraceback read);

            Assert.Equal(new byte[] { 0x20, 0x21 }, read.Entries.Select(entry => entry.EventCode));
            var additional = read.Entries[0].AdditionalTracebackEntry;
            Assert.Equal(0x05, additional.SubEventCode);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, additional.OutputBits);
            // The entry written without a Uid reads back with Uid null, and its time is kept.
            Assert.Null(read.Entries[1].Uid);
            Assert.Equal(6000u, read.Entries[1].DateTime.TotalSeconds);
        }

        [Fact]
        public void FeedbackIsWrittenAndReadBack()
        {
            var feedback = new ActuatorFeedback();
            // The header is replaced with one whose type is ActBamCardLinkFeedback.
            feedback.Header = new ActuatorHeader { FileType = FileType.ActBamCardLinkFeedback, Name = "Door 2" };
            feedback.CardLinkUpdateFeedbacks = new List<ActuatorCardLinkUpdateFeedback>
            {
                new ActuatorCardLinkUpdateFeedback { Uid = CardUid, UidType = UidType.SerialNumber, Hash = 0xCAFEBABE, DateTime = new TimeStamp(7000u) }
            };

            var result = SymelorFileHandler.TryDeserialize(SymelorFileHandler.Serialize(feedback), out ActuatorFeedback read);

            Assert.False(result.HasErrors);
            Assert.Equal("Door 2", read.Header.Name);
            var entry = Assert.Single(read.CardLinkUpdateFeedbacks);
            Assert.Equal(CardUid, entry.Uid);
            // 0xCAFEBABE is above int.MaxValue, hence the uint literal.
            Assert.Equal(0xCAFEBABEu, entry.Hash);
            Assert.Equal(7000u, entry.DateTime.TotalSeconds);
        }

        [Fact]
        public void LegicCardConfigurationIsWrittenAndReadBack()
        {
            // The default configuration is built from the three-byte stamp 12 34 56.
            var configuration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(new List<byte> { 0x12, 0x34, 0x56 });
            configuration.Name = "LEGIC";

            var read = SymelorFileHandler.DeserializeLegicCardConfiguration(SymelorFileHandler.Serialize(configuration));

            Assert.Equal("LEGIC", read.Name);
            Assert.Equal(configuration.Segments.Select(segment => segment.GetType()), read.Segments.Select(segment => segment.GetType()));
            Assert.Equal(configuration.Segments.Select(segment => segment.Id), read.Segments.Select(segment => segment.Id));
            // Each segment's stamp is joined to a string such as "18,52,86", so it compares as one
            // value.
            Assert.Equal(configuration.Segments.Select(segment => string.Join(",", segment.StampData)), read.Segments.Select(segment => string.Join(",", segment.StampData)));
            // The badge's segments are read as ids and replaced by the file's segments.
            Assert.Equal(configuration.Segments.Select(segment => segment.GetType()), Assert.Single(read.BadgeConfigurations).Segments.Select(segment => segment.GetType()));
        }

        [Fact]
        public void LegicCardConfigurationKeepsManualDataCrcAndUnnamedBadge()
        {
            var configuration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(new List<byte> { 0x12, 0x34, 0x56 });
            // Stamps 12 34 56 40 and 12 34 56 41 extend the default stamp by one byte each.
            var customIdent = new CustomIdentificationSegment { StampData = new List<byte> { 0x12, 0x34, 0x56, 0x40 } };
            // A snippet of two bytes at start 0 with the manual data AB CD.
            customIdent.CidData = new List<CustomIdentificationSnippet> { new CustomIdentificationSnippet { Start = 0, Length = 2, ManualData = new List<byte> { 0xAB, 0xCD } } };
            // An access segment with a 16-bit CRC at address 0x0102 and all CRC flags on.
            var access = new LegicAccessSegment { StampData = new List<byte> { 0x12, 0x34, 0x56, 0x41 }, IdNumber = new List<byte> { 1, 2 }, CrcType = CrcType.Crc16Bit, CrcFlagsPrime = CrcFlagsPrime.AllOn, CrcAdress = 0x0102 };
            configuration.Segments.Add(customIdent);
            configuration.Segments.Add(access);
            // A badge without a name is written with its segment references only.
            var badge = Assert.Single(configuration.BadgeConfigurations);
            badge.Name = null;
            // The badge also references the access segment, which becomes its last segment.
            badge.Segments.Add(access);

            var read = SymelorFileHandler.DeserializeLegicCardConfiguration(SymelorFileHandler.Serialize(configuration));

            var readCustomIdent = read.Segments.OfType<CustomIdentificationSegment>().Single();
            Assert.Equal(new byte[] { 0xAB, 0xCD }, Assert.Single(readCustomIdent.CidData).ManualData);
            var readAccess = read.Segments.OfType<LegicAccessSegment>().Single();
            Assert.Equal(CrcType.Crc16Bit, readAccess.CrcType);
            Assert.Equal(CrcFlagsPrime.AllOn, readAccess.CrcFlagsPrime);
            Assert.Equal(0x0102, readAccess.CrcAdress);
            // Same instance, not an equal copy: the badge's reference points to the segment read
            // into the configuration.
            Assert.Same(readAccess, Assert.Single(read.BadgeConfigurations).Segments.Last());
        }

        [Fact]
        public void MifareCardConfigurationIsWrittenAndReadBack()
        {
            // The flag is set before serializing; the site's badge configuration count is compared
            // below.
            var configuration = new MifareCardConfiguration { Name = "MIFARE", IncludeBadgeConfigurationBySerializing = true };
            // The test adds no files; the DesFire, classic and badge lists it compares are
            // whatever the new site holds.
            configuration.AddNewSiteConfiguration(new SiteConfiguration(0, true) { Name = "Site 0" });
            var site = configuration.SiteConfigurations.Single();

            var read = SymelorFileHandler.DeserializeMifareCardConfiguration(SymelorFileHandler.Serialize(configuration));

            Assert.Equal("MIFARE", read.Name);
            var readSite = Assert.Single(read.SiteConfigurations);
            Assert.Equal("Site 0", readSite.Name);
            // Files are compared by type and id, in order.
            Assert.Equal(site.DesFireFiles.Select(file => file.GetType()), readSite.DesFireFiles.Select(file => file.GetType()));
            Assert.Equal(site.DesFireFiles.Select(file => file.FileId), readSite.DesFireFiles.Select(file => file.FileId));
            Assert.Equal(site.ClassicFiles.Select(file => file.GetType()), readSite.ClassicFiles.Select(file => file.GetType()));
            Assert.Equal(site.BadgeConfigurations.Count, readSite.BadgeConfigurations.Count);
        }

        [Fact]
        public void JsonExportIsReadBack()
        {
            // A GUID file name in the temp folder; the finally block deletes it.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                var actuatorFile = CreateActuatorFile();
                // One time profile, index 1, with a window from 08:00 to 17:30 on Monday and
                // Friday that needs a PIN.
                actuatorFile.TimeProfiles.Add(new ActuatorTimeProfile
                {
                    Index = 1,
                    TimeWindows = new List<ActuatorTimeWindow> { new ActuatorTimeWindow { StartEndTime = new TimeRange(new Time(8, 0, 0), new Time(17, 30, 0)), Weekdays = DaysOfWeek.Monday | DaysOfWeek.Friday, IsPinRequired = true } }
                });
                // A card link with actuator index 7 and door group 5 tied to time profile 1.
                actuatorFile.CardLink = new ActuatorCardLink { ActuatorIndex = 7 };
                actuatorFile.CardLink.DoorGroups.Add(new ActuatorDoorGroup { Index = 5, TimeProfileIndex = 1 });
                JsonConverter.WriteJsonFile(actuatorFile, path, true);

                var read = JsonConverter.ReadJsonFile(path);

                Assert.Equal("Door 1", read.Header.Name);
                Assert.Equal(4711u, read.Header.SerialNumber);
                Assert.Equal(AccessMode.Controlled, read.AccessMode);
                var user = Assert.Single(read.UserMedias);
                Assert.Equal(CardUid, user.Uid);
                Assert.Equal(UidType.SerialNumber, user.UidType);
                Assert.Equal((byte?)3, user.MasterMediaIndex);
                var blocked = Assert.Single(read.Blacklist);
                Assert.Equal(new UID(new byte[] { 1, 2, 3, 4 }), blocked.Uid);
                Assert.Equal(1000000u, blocked.Expires.Value.TotalSeconds);
                var window = Assert.Single(Assert.Single(read.TimeProfiles).TimeWindows);
                // The end time of 17:30 is checked by hour and minute.
                Assert.Equal(17, window.StartEndTime.EndTime.Hour);
                Assert.Equal(30, window.StartEndTime.EndTime.Minute);
                // The flags combine, so both days must come back in one value.
                Assert.Equal(DaysOfWeek.Monday | DaysOfWeek.Friday, window.Weekdays);
                Assert.True(window.IsPinRequired);
                Assert.Equal(7, read.CardLink.ActuatorIndex);
                Assert.Equal(5, Assert.Single(read.CardLink.DoorGroups).Index);
                Assert.Equal(UidType.BluetoothUid, Assert.Single(read.CabinetLock.MaintenanceMedias).UidType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LegicMediaJsonExportIsReadBack()
        {
            var configuration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(new List<byte> { 0x12, 0x34, 0x56 });
            // Card ID 12 34 56 78 and two traceback items, for doors 600 and 601.
            var dataContext = new MediaDataContext
            {
                Identification = new Identification { CardId = new CID(new byte[] { 0x12, 0x34, 0x56, 0x78 }, true) },
                TracebackItemList = new List<TracebackItem>
                {
                    new TracebackItem { AdminArea = 1, DoorNumber = 600, Event = 3, Timestamp = new DateTime(2024, 5, 1, 8, 0, 0) },
                    new TracebackItem { AdminArea = 1, DoorNumber = 601, Event = 4, Timestamp = new DateTime(2024, 5, 2, 9, 0, 0) }
                }
            };
            var media = new MediaFile();
            // A single container, LEGIC advant at ISO 14443, holding the configuration and the
            // data.
            media.TransponderContainers.Add(new TransponderContainer { Technology = TxpTechnologyType.LegicAdvantMid, RfStandard = "ISO 14443", Configuration = configuration, DataContext = dataContext });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                JsonConverter.WriteJsonFile(media, path, true);

                // ReadJsonMediaFile is given the configuration as well as the path.
                var read = Assert.Single(JsonConverter.ReadJsonMediaFile(path, configuration).TransponderContainers);

                Assert.Equal(dataContext.Identification.CardId.Value, read.DataContext.Identification.CardId.Value);
                Assert.Equal(new ushort[] { 600, 601 }, read.DataContext.TracebackItemList.Select(item => item.DoorNumber));
                var segments = ((LegicCardConfiguration)read.Configuration).Segments;
                // The card-link application is written even without card-link data, as for classic files.
                Assert.Equal(new[] { typeof(IdentificationSegment), typeof(CardLinkSegment), typeof(TracebackSegment) }, segments.Select(segment => segment.GetType()));
                // The first segment keeps the stamp of the first configured segment.
                Assert.Equal(configuration.Segments[0].StampData, segments[0].StampData);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData(1)]  // the end tag of the last block no longer repeats its start tag
        [InlineData(6)]  // the file is cut short inside a block
        public void DamagedFileIsRefused(int bytesChanged)
        {
            // A small key plan file whose last bytes are the end tag of its last block.
            var bytes = SymelorFileHandler.Serialize(new KeyPlanFile("KP0001", 1));
            if (bytesChanged == 1)
                bytes[bytes.Length - 1] ^= 0xFF;
            else
                Array.Resize(ref bytes, bytes.Length - bytesChanged);

            // ThrowsAny accepts any exception type: for these files TryDeserialize throws rather
            // than returning errors.
            Assert.ThrowsAny<Exception>(() => SymelorFileHandler.TryDeserialize(bytes, out KeyPlanFile read));
        }
    }
}

/*
 * Exercises the actuator file classes in both directions: objects built in code are serialized
 * through BinaryData or SaveAs and parsed back with Load, while kinds that only a device writes
 * are assembled byte by byte with El, Kef and Header and then parsed. Most tests go through
 * Reload, which keeps the round trip in memory, and MakeBoxLockConfig supplies one richly filled
 * configuration shared by several tests. Other tests check GetFileInfo's identification, the
 * failure paths (a changed byte throws, truncated data returns false), FileViewer's text dump, a
 * media segment timestamp and the world time zone table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.Kabafile.Viewer;
using Xunit;
using FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE;

namespace Symelor.Garlenor.Tests
{
    /// <summary>
    /// PD1364 actuator files: written as the program writes them (BinaryData/SaveAs), read back with
    /// Load, identified with GetFileInfo and shown with FileViewer.
    /// </summary>
    public class KabafileTests
    {
        /// <summary>
        /// Writes the bytes to a new file in the temp folder, named with a GUID so parallel tests
        /// never collide; the caller must delete the file.
        /// </summary>
        private static string TempFile(byte[] data)
        {
            string path = Path.Combine(Path.GetTempPath(), "kaba_" + Guid.NewGuid().ToString("N") + ".kef");
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Round-trips a file object in memory: serializes it through BinaryData and parses that
        /// into a fresh T, failing the test at once if Load reports false, so callers only see
        /// successfully loaded objects.
        /// </summary>
        private static T Reload<T>(FileBase file) where T : FileBase, new()
        {
            T loaded = new T();
            Assert.True(loaded.Load(file.BinaryData));
            return loaded;
        }

        /// <summary>
        /// Builds a box-lock configuration that fills nearly every section, so a round trip covers
        /// users, masters, time profiles, holidays, special days, time zone, TimePro, traceback
        /// flags, blacklist, extern module and box-lock data; the version argument 3 is what the
        /// round-trip test later expects from Version.
        /// </summary>
        private static FileActuatorElolegicConfig MakeBoxLockConfig()
        {
            FileActuatorElolegicConfig config = new FileActuatorElolegicConfig(DeviceId.BoxLock_ULine_V3, 3);
            config.FullFileName = new ActuatorName("DOOR 1");
            config.Keyplan = "KP1";
            config.Operator = "ACME";
            config.LoginMaster = new Media(Media.MediaTypes.MasterA, new Uid(0x11223344u), Media.MediaTechnology.LegicPrime);
            config.UserAuthorisationList.Add(new KeyEntry(new Uid(0xA1B2C3D4u), 1, 2, true, false));
            config.Masters.Add(new KeyEntry(new Uid(0x0BADF00Du), 0, 0));
            TimeWindowCollection windows = new TimeWindowCollection();
            windows.Add(new TimeWindow(1, true, true, false, true, Days.Monday | Days.Friday, 7, 30, 18, 0));
            config.TimeProfileList.Add(new TimeProfile(windows, 2));
            config.Holidays.Add(new Holiday(new DateTime(2030, 12, 24), new DateTime(2030, 12, 26)));
            config.SpecialDays.Add(new SpecialDay(new DateTime(2030, 5, 1)));
            config.TimeZoneIndex = 22;
            // The daylight saving rule is taken from the same time zone table entry as the index,
            // so the loaded turn days can be checked against zone 22.
            config.DaylightSavingTime = WorldTimeZone.GetWorldTimeZone(22).DaylightSavingTimeRule;
            TimeWindowCollection officeWindows = new TimeWindowCollection();
            officeWindows.Add(new TimeWindow(1, true, false, false, true, Days.Monday, 8, 0, 12, 0));
            config.TimePro = new TimeFunction(officeWindows, TimeFunction.TimeProFunction.Office, 15);
            config.TracebackActuatorEnabled = true;
            config.TracebackMediaVisitorEnabled = false;
            config.Avc = 0xCAFE0001;
            config.Spc = 0x123456;
            config.BoltOpenTime = 5;
            config.Blacklist = new BlacklistCollection();
            config.Blacklist.Add(new BlacklistEntry(new Uid(0x55667788u), new DateTime(2031, 3, 4)));
            // An entry with no expiration date, built through the initializer; after the round
            // trip it must still be present with a null date.
            config.Blacklist.Add(new BlacklistEntry { Uid = new Uid(0x01020304u), ExpirationDate = null });
            // An entry already expired in 2001; the round-trip test expects the loaded blacklist
            // to hold only the other two entries.
            config.Blacklist.Add(new BlacklistEntry(new Uid(0x0E0E0E0Eu), new DateTime(2001, 1, 1)));
            config.ExternModule = new ExternModule(ExternModule.ExternModuleMode.AfterSwitchPressed, ExternModule.ExternModuleAction.EveryMediaOpens, TimeSpan.FromSeconds(90));
            BoxLockConfig boxLock = new BoxLockConfig { SegmentOffset = 9, BoxNumber = 0x0A0B0C, MaximalUsageDuration = TimeSpan.FromHours(30), OperationMode = BoxLockConfig.OperationModes.Mixed };
            // Four bytes for the operation time window; the test expects exactly these bytes back,
            // in the same order.
            boxLock.OperationTimeWindow = new byte[] { 6, 15, 20, 45 };
            config.BoxLockConfiguration = boxLock;
            return config;
        }

        [Fact]
        public void ElolegicConfig_SavedToFile_LoadsBackWithEqualValues()
        {
            FileActuatorElolegicConfig config = MakeBoxLockConfig();
            // Unlike the other round trips, this one goes through a real file on disk with SaveAs
            // and the path overload of Load.
            string path = Path.Combine(Path.GetTempPath(), "kaba_" + Guid.NewGuid().ToString("N") + ".kef");
            config.SaveAs(path);

            FileActuatorElolegicConfig loaded = new FileActuatorElolegicConfig();
            Assert.True(loaded.Load(path));
            File.Delete(path);

            Assert.Equal("DOOR 1", loaded.FullFileName.ToString());
            Assert.Equal("KP1", loaded.Keyplan);
            Assert.Equal("ACME", loaded.Operator);
            Assert.Equal(DeviceId.BoxLock_ULine_V3, loaded.DeviceId);
            Assert.Equal(3, loaded.Version);
            Assert.Equal(Media.MediaTypes.MasterA, loaded.LoginMaster.MediaType);
            Assert.Equal(0x11223344u, loaded.LoginMaster.UID.PrimeValue);

            KeyEntry user = loaded.UserAuthorisationList.Cast<KeyEntry>().Single();
            Assert.Equal(0xA1B2C3D4u, user.UID.PrimeValue);
            // Boxing the four values into object arrays compares bytes and bools in one assertion,
            // so the expected bytes must be cast to byte to match the boxed types.
            Assert.Equal(new object[] { (byte)1, (byte)2, true, false }, new object[] { user.MasterIndex, user.TimeIndex, user.CheckTwinTime, user.CheckIsSymelorMedia });
            Assert.Equal(0x0BADF00Du, loaded.Masters.Cast<KeyEntry>().Single().UID.PrimeValue);

            TimeProfile profile = loaded.TimeProfileList.Cast<TimeProfile>().Single();
            Assert.Equal(2, profile.Index);
            TimeWindow window = profile.TimeWindowList[0];
            Assert.Equal(Days.Monday | Days.Friday, window.Day);
            Assert.Equal(new[] { 7, 30, 18, 0 }, new int[] { window.StartHour, window.StartMinute, window.EndHour, window.EndMinute });
            Assert.True(window.ValidOnHoliday && window.ValidOnNormalDay && !window.ValidOnSpecialDay);
            Holiday holiday = loaded.Holidays.Cast<Holiday>().Single();
            Assert.Equal(new DateTime(2030, 12, 24), holiday.Start.Date);
            Assert.Equal(new DateTime(2030, 12, 26), holiday.End.Date);
            Assert.Equal(new DateTime(2030, 5, 1), loaded.SpecialDays.Cast<SpecialDay>().Single().Date.Date);
            Assert.Equal((ushort?)22, loaded.TimeZoneIndex);
            Assert.True(loaded.DaylightSavingTime.HandleDST);
            // Both expected turn days fall on Sundays, at 02:00 in March and 03:00 in October, as
            // the rule from zone 22 yields them for 2030.
            Assert.Equal(new DateTime(2030, 3, 31, 2, 0, 0), loaded.DaylightSavingTime.Start.GetTurnDay(2030));
            Assert.Equal(new DateTime(2030, 10, 27, 3, 0, 0), loaded.DaylightSavingTime.End.GetTurnDay(2030));
            Assert.Equal(TimeFunction.TimeProFunction.Office, loaded.TimePro.Function);
            Assert.Equal((byte?)15, loaded.TimePro.TimeProRecreationTime);
            Assert.Equal(8, loaded.TimePro.TimeWindowList[0].StartHour);

            Assert.True(loaded.TracebackActuatorEnabled);
            Assert.False(loaded.TracebackMediaVisitorEnabled);
            Assert.Equal(0xCAFE0001u, loaded.Avc);
            // Setting Avc alone is enough for AvcEnabled to read true after loading.
            Assert.True(loaded.AvcEnabled);
            Assert.Equal(0x123456u, loaded.Spc);
            Assert.Equal((ushort?)5, loaded.BoltOpenTime);

            // Keying by UID lets the test check each entry regardless of the order in which the
            // loaded list returns them.
            Dictionary<uint, DateTime?> blacklist = loaded.Blacklist.Cast<BlacklistEntry>().ToDictionary(e => e.Uid.PrimeValue, e => e.ExpirationDate);
            Assert.Equal(new DateTime(2031, 3, 4), blacklist[0x55667788u]);
            Assert.Null(blacklist[0x01020304u]);
            // Three entries were written, so a count of two together with the two lookups above
            // shows that the 2001 entry is absent.
            Assert.Equal(2, blacklist.Count);

            Assert.Equal(ExternModule.ExternModuleMode.AfterSwitchPressed, loaded.ExternModule.Mode);
            Assert.Equal(ExternModule.ExternModuleAction.EveryMediaOpens, loaded.ExternModule.Action);
            Assert.Equal(TimeSpan.FromSeconds(90), loaded.ExternModule.DelayTime);

            BoxLockConfig boxLock = loaded.BoxLockConfiguration;
            // SegmentSearchString is never set in MakeBoxLockConfig, yet the loaded box-lock data
            // is expected to carry these three bytes.
            Assert.Equal(new byte[] { 0x06, 0x65, 0x0A }, boxLock.SegmentSearchString);
            Assert.Equal(9, boxLock.SegmentOffset);
            Assert.Equal(0x0A0B0Cu, boxLock.BoxNumber);
            Assert.Equal(TimeSpan.FromHours(30), boxLock.MaximalUsageDuration);
            Assert.Equal(BoxLockConfig.OperationModes.Mixed, boxLock.OperationMode);
            Assert.Equal(new byte[] { 6, 15, 20, 45 }, boxLock.OperationTimeWindow);
        }

        [Fact]
        public void LoadedFile_SavedAgain_KeepsTracebackSettings()
        {
            // Reloading twice checks that values which came from a parsed file, not from setters,
            // are written out again unchanged.
            FileActuatorElolegicConfig once = Reload<FileActuatorElolegicConfig>(MakeBoxLockConfig());
            FileActuatorElolegicConfig twice = Reload<FileActuatorElolegicConfig>(once);

            Assert.True(twice.TracebackSettingsAvailable);
            Assert.True(twice.TracebackActuatorEnabled);
            Assert.False(twice.TracebackMediaVisitorEnabled);
        }

        [Fact]
        public void LoadedFile_ChangedAndSavedAgain_KeepsTheChanges()
        {
            FileActuatorElolegicConfig loaded = Reload<FileActuatorElolegicConfig>(MakeBoxLockConfig());
            // Clearing UserMedias is expected to empty UserAuthorisationList after the next round
            // trip, so the two properties are tied together.
            loaded.ExternModule = null;
            loaded.UserMedias = null;

            FileActuatorElolegicConfig again = Reload<FileActuatorElolegicConfig>(loaded);
            Assert.Null(again.ExternModule);
            Assert.Empty(again.UserAuthorisationList);

            FileActuatorElostarConfig config = new FileActuatorElostarConfig(DeviceId.Cylinder_Elostar_NT);
            config.DataConsistency = true;
            // DataConsistency is nullable; the Elostar round trip must keep the explicit true
            // instead of falling back to null.
            Assert.Equal((bool?)true, Reload<FileActuatorElostarConfig>(config).DataConsistency);
        }

        [Fact]
        public void ElostarConfig_LoadsBackWithEqualValues()
        {
            FileActuatorElostarConfig config = new FileActuatorElostarConfig(DeviceId.Cylinder_Elostar_NT);
            config.FullFileName = new ActuatorName("GATE 7");
            config.LoginMaster = new Media(Media.MediaTypes.MasterA, new Uid(0x00ABCDEFu), Media.MediaTechnology.Elostar);
            config.UserAuthorisationList.Add(new KeyEntry(new Uid(0x00123456u), 1, 3));
            config.Masters.Add(new KeyEntry(new Uid(0x00654321u), 0, 0));
            config.Holidays.Add(new Holiday(new DateTime(2031, 1, 1), new DateTime(2031, 1, 2)));

            FileActuatorElostarConfig loaded = Reload<FileActuatorElostarConfig>(config);

            Assert.Equal("GATE 7", loaded.FullFileName.ToString());
            // Elostar media are compared through ElostarValue, where the Elolegic tests use
            // PrimeValue.
            Assert.Equal(0x00ABCDEFu, loaded.LoginMaster.UID.ElostarValue);
            Assert.Equal(0x00123456u, loaded.UserAuthorisationList.Cast<KeyEntry>().Single().UID.ElostarValue);
            Assert.Equal(3, loaded.UserAuthorisationList.Cast<KeyEntry>().Single().TimeIndex);
            Assert.Equal(0x00654321u, loaded.Masters.Cast<KeyEntry>().Single().UID.ElostarValue);
            Assert.Equal(new DateTime(2031, 1, 1), loaded.Holidays.Cast<Holiday>().Single().Start.Date);
        }

        [Fact]
        public void ExosVNetConfig_LoadsBackWithEqualValues()
        {
            FileActuatorExosVNetConfig config = new FileActuatorExosVNetConfig();
            config.FullFileName = new ActuatorName("EXOS 2");
            config.SegmentSearchString = new byte[] { 0x11, 0x22, 0x33 };
            config.SegmentOffset = 12;
            config.AdministrationAreaIndex = 4;
            config.ActuatorIndex = 600;
            config.ValidationEndHour = 22;
            config.ValidationMode = FileActuatorExosVNetConfig.ValidationModes.Media;
            config.ValidationDurations.Add(new ValidationDuration(3, TimeSpan.FromHours(8)));
            config.TracebackFullThresholdPercent = 80;

            FileActuatorExosVNetConfig loaded = Reload<FileActuatorExosVNetConfig>(config);

            Assert.Equal(new byte[] { 0x11, 0x22, 0x33 }, loaded.SegmentSearchString);
            Assert.Equal(12, loaded.SegmentOffset);
            Assert.Equal(4, loaded.AdministrationAreaIndex);
            Assert.Equal(600, loaded.ActuatorIndex);
            Assert.Equal(22, loaded.ValidationEndHour);
            Assert.Equal(FileActuatorExosVNetConfig.ValidationModes.Media, loaded.ValidationMode);
            // Only the duration with index 3 is looked up, so the loaded list may hold further
            // entries without failing the test.
            ValidationDuration duration = loaded.ValidationDurations.Cast<ValidationDuration>().Single(d => d.Index == 3);
            Assert.Equal(TimeSpan.FromHours(8), duration.Duration);
            Assert.Equal(80, loaded.TracebackFullThresholdPercent);
        }

        /// <summary>
        /// Supplies one fresh instance per written kind together with the file type GetFileInfo
        /// must report for it; each yield builds a new object, so one theory case cannot alter
        /// another.
        /// </summary>
        public static IEnumerable<object[]> WrittenKinds()
        {
            yield return new object[] { new FileActuatorElolegicConfig(), FileType.FT_FILETYPE_ACT_ELO_CONFIG };
            yield return new object[] { new FileActuatorElostarConfig(), FileType.FT_FILETYPE_ACT_EST_CONFIG };
            yield return new object[] { new FileActuatorExosVNetConfig(), FileType.FT_FILETYPE_ACT_EXOS_VN_CONFIG };
            yield return new object[] { new FileActuatorElolegicInfo(), FileType.FT_FILETYPE_ACT_ELO_SUMMARY };
            yield return new object[] { new FileActuatorElostarInfo(), FileType.FT_FILETYPE_ACT_EST_SUMMARY };
            yield return new object[] { new FileActuatorElolegicPartialConfig(), FileType.FT_FILETYPE_ACT_ELO_PARTIAL };
            yield return new object[] { new FileActuatorElostarPartialConfig(), FileType.FT_FILETYPE_ACT_EST_PARTIAL };
        }

        [Theory]
        [MemberData(nameof(WrittenKinds))]
        public void WrittenFile_IsValidAndTellsItsKind(FileBase file, FileType expected)
        {
            file.FullFileName = new ActuatorName("ROOM 12");
            file.Keyplan = "PLAN";
            // A nearly empty file of each kind must still serialize, be identified and load.
            byte[] data = file.BinaryData;

            FileInformation info = FileBase.GetFileInfo(data);
            Assert.Equal(expected, info.FileType);
            // Trailing NUL and space padding is trimmed before comparing, so the test does not
            // depend on how the name field is filled.
            Assert.Equal("ROOM 12", info.FullFileName.TrimEnd('\0', ' '));

            // Needs a parameterless constructor on each kind, which all of them in WrittenKinds
            // have.
            FileBase loaded = (FileBase)Activator.CreateInstance(file.GetType());
            Assert.True(loaded.Load(data));
            Assert.Equal(expected, loaded.FileType);
            Assert.Equal("PLAN", loaded.Keyplan);
        }

        [Fact]
        public void PartialConfig_LoadsBackItsUsers()
        {
            FileActuatorElolegicPartialConfig partial = new FileActuatorElolegicPartialConfig();
            partial.FullFileName = new ActuatorName("ROOM 3");
            partial.UserAuthorisationList.Add(new KeyEntry(new Uid(0x01020304u), 0, 5));

            FileActuatorElolegicPartialConfig loaded = Reload<FileActuatorElolegicPartialConfig>(partial);

            KeyEntry user = loaded.UserAuthorisationList.Cast<KeyEntry>().Single();
            Assert.Equal(0x01020304u, user.UID.PrimeValue);
            Assert.Equal(5, user.TimeIndex);
        }

        [Fact]
        public void PartialConfig_HandMadeWithOnlineAndOfflineUsers_LoadsBoth()
        {
            // Each user payload is a 4-byte UID in the machine's byte order, which is
            // little-endian on common platforms, followed by two further bytes, so each is six
            // bytes and needs no padding.
            byte[] online = BitConverter.GetBytes(0x11111111u).Concat(new byte[] { 1, 0 }).ToArray();
            byte[] offline = BitConverter.GetBytes(0x22222222u).Concat(new byte[] { 2, 0 }).ToArray();
            // The user block nests one element of each user tag, so Load must read both the online
            // and the offline user tags into the same list.
            byte[] data = Kef(Header(FileType.FT_FILETYPE_ACT_ELO_PARTIAL, "ROOM 3"),
                El(Definitions.FT_ACT_USER, El(Definitions.FT_PRIME_USER, online), El(Definitions.FT_PRIME_PART_USER, offline)));

            FileActuatorElolegicPartialConfig partial = new FileActuatorElolegicPartialConfig();
            Assert.True(partial.Load(data));

            // The values are sorted before comparison because the order of online and offline
            // users in the loaded list is not asserted.
            Assert.Equal(new[] { 0x11111111u, 0x22222222u }, partial.UserAuthorisationList.Cast<KeyEntry>().Select(k => k.UID.PrimeValue).OrderBy(v => v));
        }

        [Fact]
        public void FlippedByte_GivesFileValidationException()
        {
            byte[] data = MakeBoxLockConfig().BinaryData;
            // Decoding as ASCII turns each byte into one char, so the char index of the name is
            // also its byte index in the data.
            int name = Encoding.ASCII.GetString(data).IndexOf("DOOR 1", StringComparison.Ordinal);
            // XOR with 1 flips the lowest bit of 'D', turning it into 'E', which changes the
            // content without changing any length.
            data[name] ^= 0x01;

            // Both the identification path and the full load must throw FileValidationException
            // for this change instead of returning a result.
            Assert.Throws<FileValidationException>(() => FileBase.GetFileInfo(data));
            Assert.Throws<FileValidationException>(() => new FileActuatorElolegicConfig().Load(data));
        }

        [Fact]
        public void LoadBytes_CutShort_ReturnsFalse()
        {
            // Three bytes are too few for any element, and Load must report this with false rather
            // than an exception.
            byte[] data = MakeBoxLockConfig().BinaryData.Take(3).ToArray();

            Assert.False(new FileActuatorElolegicConfig().Load(data));
        }

        [Fact]
        public void GetFileInfo_OfMissingFile_Throws()
        {
            string missing = Path.Combine(Path.GetTempPath(), "kaba_" + Guid.NewGuid().ToString("N") + ".kef");

            // A path to a file that does not exist makes GetFileInfo throw ArgumentException.
            Assert.Throws<ArgumentException>(() => FileBase.GetFileInfo(missing));
        }

        // Hand-made files of the kinds only a device writes: element = tag, length in words,
        // payload (padded to even), tag; file = blocks + footer with the SHA-1 of what precedes it.
        private static byte[] El(ushort tag, params byte[][] parts)
        {
            // Example: El(0x0A02, new byte[] { 1, 0 }) gives 02 0A, 01 00, 01 00, 02 0A, that is
            // tag, length of one word, payload and tag again, eight bytes in all.
            byte[] payload = parts.SelectMany(p => p).ToArray();
            // An odd payload gets one zero byte, because the length is stored in 16-bit words;
            // Str("KP1") is three bytes, so it is padded to four and stored with length 2.
            if (payload.Length % 2 == 1)
            {
                payload = payload.Concat(new byte[] { 0 }).ToArray();
            }
            // The tag is written both before and after the payload, and every number goes through
            // BitConverter, so the byte order is that of the running machine.
            return BitConverter.GetBytes(tag).Concat(BitConverter.GetBytes((ushort)(payload.Length / 2))).Concat(payload).Concat(BitConverter.GetBytes(tag)).ToArray();
        }

        private static byte[] Str(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        private static byte[] U16(int v)
        {
            return BitConverter.GetBytes((ushort)v);
        }

        private static byte[] Kef(params byte[][] blocks)
        {
            // The hash covers only the concatenated blocks, never the footer itself.
            byte[] body = blocks.SelectMany(b => b).ToArray();
            byte[] hash = SHA1.Create().ComputeHash(body);
            // The same 20-byte SHA-1 is stored twice, under 0xDD01 and 0xDD02, inside the 0xEEDD
            // footer element.
            return body.Concat(El(0xEEDD, El(0xDD01, hash), El(0xDD02, hash))).ToArray();
        }

        private static byte[] Header(FileType type, string name)
        {
            // The header holds name, file type, keyplan and change time; the change time string
            // 01.01.24 12:00:00 is what the traceback test expects back as 1 January 2024, 12:00.
            return El(0x1001, El(0x0111, Str(name)), El(0x0104, U16((int)type)), El(0x0112, Str("KP1")), El(0x0105, Str("01.01.24 12:00:00")));
        }

        [Fact]
        public void ElolegicTraceback_HandMade_LoadsEntries()
        {
            // Traced: event type 0x0A, media type byte, UID bytes A1 B2 C3 D4 read little-endian
            // as 0xD4C3B2A1, day 15, month 6, year bytes E8 07 read little-endian as 2024, then
            // hour 8 and minute 30.
            byte[] entry = { 0x0A, (byte)Media.MediaTypes.MasterA, 0xA1, 0xB2, 0xC3, 0xD4, 15, 6, 0xE8, 0x07, 8, 30 };
            // The entry block 0x010A carries a 0x0A02 element with the value 1 ahead of the single
            // 0x0A03 entry.
            byte[] data = Kef(Header(FileType.FT_FILETYPE_ACT_ELO_TRACEBACK, "DOOR 1"), El(0x010A, El(0x0A02, new byte[] { 1, 0 }), El(0x0A03, entry)));

            Assert.Equal(FileType.FT_FILETYPE_ACT_ELO_TRACEBACK, FileBase.GetFileInfo(data).FileType);
            FileActuatorElolegicTraceback traceback = new FileActuatorElolegicTraceback();
            Assert.True(traceback.Load(data));

            PdTracebackEntry loaded = traceback.Traceback.Cast<PdTracebackEntry>().Single();
            Assert.Equal(0x0A, loaded.EventType);
            Assert.Equal(Media.MediaTypes.MasterA, loaded.CausingMedia.MediaType);
            Assert.Equal(0xD4C3B2A1u, loaded.CausingMedia.UID.PrimeValue);
            Assert.Equal(new DateTime(2024, 6, 15, 8, 30, 0), loaded.Date);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), traceback.Changed);
        }

        [Fact]
        public void ElostarTraceback_CompactEntries_GiveTypeBoltAndTime()
        {
            // A compact ten-byte entry; bytes 56 34 12 read little-endian give the UID 0x123456
            // that the test checks through ElostarValue.
            byte[] closedByUser = { 0x05, 0x83, 0x56, 0x34, 0x12, 0x00, 0x80, 0x51, 0x01, 0x00 };
            byte[] data = Kef(Header(FileType.FT_FILETYPE_ACT_EST_TRACEBACK, "GATE 7"), El(0x010A, El(0x0A10, closedByUser)));

            FileActuatorElostarTraceback traceback = new FileActuatorElostarTraceback();
            Assert.True(traceback.Load(data));

            PdTracebackEntry loaded = traceback.Traceback.Cast<PdTracebackEntry>().Single();
            Assert.Equal(Media.MediaTypes.User, loaded.CausingMedia.MediaType);
            Assert.Equal(Media.MediaTechnology.Elostar, loaded.CausingMedia.Technology);
            Assert.Equal(PdTracebackEntry.BoltStateType.Closed, loaded.BoltState);
            Assert.Equal(0x123456u, loaded.CausingMedia.UID.ElostarValue);
            Assert.Equal(new DateTime(2000, 1, 2), loaded.Date);
        }

        /// <summary>
        /// Subclasses the segment only to fill its protected _Data with prepared bytes; the base
        /// constructor receives the data length as a ushort.
        /// </summary>
        private class PasswordSegment : SmartCom.Data.MediaSegmentMobileUnicateNumbers
        {
            public PasswordSegment(byte[] data) : base((ushort)data.Length)
            {
                _Data = data;
            }
        }

        /// <summary>
        /// Traced: byte 27 is 30, the minute, with hour bits 0-1 zero since 8 is binary 01000; byte
        /// 28 puts day 15 above three bits holding hour bits 2-4, which are 2; byte 29 is 0x86,
        /// month 6 in the low nibble and 24 &amp; 0xF = 8 in the high nibble; byte 30 is 0x09, 24
        /// &gt;&gt; 4 = 1 plus the flag bit 3.
        /// </summary>
        [Fact]
        public void MobileUnicateSegment_Timestamp_DecodesItsYear()
        {
            // 15.06.2024 08:30: minute and hour bits 0-1; hour bits 2-4 and day; month and year-2000
            // bits 0-3; year-2000 bits 4-6 and the timestamp flag (bit 3)
            byte[] data = new byte[33];
            // The array is 33 bytes long so that the timestamp bytes 27 to 30 lie inside it; all
            // other bytes stay zero.
            data[27] = 30;
            data[28] = (15 << 3) | 2;
            data[29] = 0x86;
            data[30] = 0x09;

            Assert.Equal(new DateTime(2024, 6, 15, 8, 30, 0), new PasswordSegment(data).MediaPasswordTimestamp);
        }

        [Fact]
        public void PdDirectory_HandMade_ListsItsFiles()
        {
            // One directory entry element 0x2001 with name, type and keyplan as in the header, a
            // 4-byte size under 0x0201 and the FAT name under 0x0202.
            byte[] entry = El(0x2001, El(0x0111, Str("DOOR 1")), El(0x0104, U16((int)FileType.FT_FILETYPE_ACT_ELO_CONFIG)), El(0x0112, Str("KP1")),
                El(0x0201, BitConverter.GetBytes(1234u)), El(0x0202, Str("F001.KEF")));
            // The entry is passed to Kef as its own block after the header, not nested inside it.
            byte[] data = Kef(Header(FileType.FT_FILETYPE_PD_DIR, "DIR"), entry);

            Assert.Equal(FileType.FT_FILETYPE_PD_DIR, FileBase.GetFileInfo(data).FileType);
            FilePdDirectory directory = new FilePdDirectory();
            Assert.True(directory.Load(data));

            Assert.Single(directory.DirInfo);
            SmartCom.Data.PDFileInfo file = directory.DirInfo[0];
            Assert.Equal("DOOR 1", file.LogicalName);
            Assert.Equal(FileType.FT_FILETYPE_ACT_ELO_CONFIG, file.Type);
            Assert.Equal("KP1", file.Keyplan);
            Assert.Equal(1234u, file.Size);
            Assert.Equal("F001.KEF", file.FatName);
        }

        [Fact]
        public void FileViewer_ShowsTheBlocksOfASavedFile()
        {
            // The viewer reads only from a path, so the serialized configuration is written to a
            // temp file first and deleted right after interpreting it.
            string path = TempFile(MakeBoxLockConfig().BinaryData);
            string[] lines = FileViewer.InterpretFile(path);
            File.Delete(path);

            string text = string.Join("\n", lines);
            Assert.Contains("DOOR 1", text);
            Assert.Contains("KP1", text);
            // The viewer reports two blacklist entries for the three that were added, matching the
            // count the round-trip test finds after loading.
            Assert.Contains("Blacklist, 2 entries", text);
            // The user UID appears in the output as uppercase hex.
            Assert.Contains("A1B2C3D4", text);
            Assert.Contains("Time Profiles", text);
        }

        [Fact]
        public void BlockListCollection_PackingFailure_ThrowsInsteadOfReturningAPartArray()
        {
            // Two lists, each with a single element whose payload is 40000 bytes, add up to 80000
            // bytes of payload in the collection.
            BlockElementListCollection lists = new BlockElementListCollection();
            for (ushort tag = 1; tag <= 2; tag++)
            {
                BlockElementList list = new BlockElementList(tag);
                list.Add(new BlockElement(tag, new byte[40000]));
                lists.Add(list);
            }

            // Any exception type passes; the test only requires GetBinaryData(false) not to return
            // data for this input.
            Assert.ThrowsAny<Exception>(() => lists.GetBinaryData(false));
        }

        [Fact]
        public void WorldTimeZone_ComesFromTheEmbeddedTable()
        {
            WorldTimeZone zone = WorldTimeZone.GetWorldTimeZone(22);

            // Zone 22 is one hour ahead of GMT, and in July its rule adds another hour, so 11:00
            // becomes 13:00 in summer but 12:00 in January.
            Assert.Equal(TimeSpan.FromHours(1), zone.GmtDeviation);
            Assert.Equal(new DateTime(2030, 7, 1, 13, 0, 0), zone.LocalDateTime(new DateTime(2030, 7, 1, 11, 0, 0)));
            Assert.Equal(new DateTime(2030, 1, 1, 12, 0, 0), zone.LocalDateTime(new DateTime(2030, 1, 1, 11, 0, 0)));

            WorldTimeZone sydney = WorldTimeZone.GetWorldTimeZone(51);
            // Zone 51 adds eleven hours in January and ten in July, so its daylight saving period
            // falls in the January half of the year.
            Assert.Equal(new DateTime(2030, 1, 1, 22, 0, 0), sydney.LocalDateTime(new DateTime(2030, 1, 1, 11, 0, 0)));
            Assert.Equal(new DateTime(2030, 7, 1, 21, 0, 0), sydney.LocalDateTime(new DateTime(2030, 7, 1, 11, 0, 0)));
        }
    }
}

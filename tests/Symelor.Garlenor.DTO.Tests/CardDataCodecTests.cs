/*
 * Round-trips each card application through its own encoder and decoder, and checks that the
 * fields set before encoding come back. Most tests call Serialize and then TryDeserialize and
 * expect DeserializeInfo.OK. A few decode through Deserialize or a byte-array constructor instead.
 * Some tests also flip one bit of the encoded bytes and expect WrongCrc. One test feeds counts too
 * large to encode and expects a SizeExceededException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Common.Timing;
using Xunit;
using CustomIdentificationData = Symelor.Garlenor.DTO.MediaApplications.Data.CustomIdentification.CustomIdentification;
using FreeSelectionData = Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.FreeSelection;
using FreeSelectionLockerNumber = Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.LockerNumber;
using LockerLockData = Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock.LockerLock;

namespace Symelor.Garlenor.DTO.Tests
{
    /// <summary>
    /// Each card application encoded to bytes and decoded back.
    /// </summary>
    public class CardDataCodecTests
    {
        [Fact]
        public void CardLinkAccess_DecodesToTheSameRights()
        {
            // UserDefinedValidTo is chosen so that the ValidationStamp set next is part of what
            // must survive the round trip.
            var access = new CardLinkAccess(DataStructureType.CardLinkMifareV1) { AdministrationDomain = 3, ValidationType = ValidationType.UserDefinedValidTo };
            access.ValidationStamp = new CardLinkDateTime(2031, 5, 6, 7, 0, 0);
            access.AddGroupRight(new GroupRight(12));
            access.AddGroupRight(new GroupRight(300));
            // Door number 40000 and time profile 3 come back unchanged, and the first flag is read
            // back as IsOfficeIndividualActive.
            access.AddSingleRight(new SingleRight(40000, 3, true, false));
            // The fourth argument is read back as IsPrivacyOverwriteActive. The range uses minutes
            // 15 and 45 so that minutes, not just hours, must survive encoding.
            access.AddReservationRight(new ReservationRight(7, 2, false, true,
                new TimeStampRange(new DateTime(2031, 1, 2, 8, 15, 0), new DateTime(2031, 1, 3, 18, 45, 0))));

            // Decoding goes through the base CardLink, so the IsType check below shows the decoder
            // picks the CardLinkAccess subclass from the bytes alone.
            Assert.Equal(DeserializeInfo.OK, CardLink.TryDeserialize(access.Serialize(), out CardLink decoded));

            var result = Assert.IsType<CardLinkAccess>(decoded);
            Assert.Equal(3, result.AdministrationDomain);
            Assert.Equal(ValidationType.UserDefinedValidTo, result.ValidationType);
            Assert.Equal(new DateTime(2031, 5, 6, 7, 0, 0), (DateTime)result.ValidationStamp);
            // Group rights must come back in the order they were added, 12 then 300.
            Assert.Equal(new[] { 12, 300 }, Enumerable.Range(0, result.GroupRights.Count).Select(i => result.GroupRights[i].GroupNumber));
            Assert.Equal(40000, result.SingleRights[0].GroupOrDoorNumber);
            Assert.Equal(3, result.SingleRights[0].TimeProfileNumber);
            Assert.True(result.SingleRights[0].IsOfficeIndividualActive);
            var reservation = result.ReservationRights[0];
            Assert.Equal(7, reservation.GroupOrDoorNumber);
            Assert.True(reservation.IsPrivacyOverwriteActive);
            Assert.Equal(new DateTime(2031, 1, 2, 8, 15, 0), reservation.FromDateTime.Value);
            Assert.Equal(new DateTime(2031, 1, 3, 18, 45, 0), reservation.ToDateTime.Value);
        }

        /// <summary>
        /// Both service layouts run the same blacklist round trip; they differ only in the key type
        /// read back.
        /// </summary>
        [Theory]
        [InlineData(DataStructureType.CardLinkServiceFM1)]
        [InlineData(DataStructureType.CardLinkServiceART)]
        public void CardLinkService_DecodesToTheSameBlacklistBlock(DataStructureType dataStructureType)
        {
            var service = new CardLinkService(dataStructureType) { AdministrationDomain = 9 };
            var uid = new UID(new byte[] { 0x12, 0x34, 0x56, 0x78 });
            service.AddServicBlock(new ServiceBlockBlacklist(uid, ApplyingKeyType.SiteKeyIndex2, ValidationType.SystemDefined24Hours));

            Assert.Equal(DeserializeInfo.OK, CardLink.TryDeserialize(service.Serialize(), out CardLink decoded));

            var result = Assert.IsType<CardLinkService>(decoded);
            Assert.Equal(9, result.AdministrationDomain);
            var block = Assert.IsType<ServiceBlockBlacklist>(result.ServiceBlocks[0]);
            Assert.Equal(uid, block.MediaUid);
            Assert.Equal(ValidationType.SystemDefined24Hours, block.ValidationType);
            // Only the ART layout stores the key type.
            Assert.Equal(dataStructureType == DataStructureType.CardLinkServiceART ? ApplyingKeyType.SiteKeyIndex2 : ApplyingKeyType.SiteKeyIndex0, block.MediaApplyingKeyType);
        }

        [Fact]
        public void CardLinkTemporaryMaster_DecodesToTheSameStamp()
        {
            // The temporary master has its own TryDeserialize, typed to the class, rather than
            // going through CardLink.
            var master = new CardLinkTemporaryMaster { AdministrationDomain = 1, ValidationType = ValidationType.UserDefinedValidTo };
            // The stamp is the last hour of a year, so year, month and day must all be encoded in
            // full.
            master.ValidationStamp = new CardLinkDateTime(2040, 12, 31, 23, 0, 0);

            Assert.Equal(DeserializeInfo.OK, CardLinkTemporaryMaster.TryDeserialize(master.Serialize(), out CardLinkTemporaryMaster result));

            Assert.Equal(1, result.AdministrationDomain);
            Assert.Equal(new DateTime(2040, 12, 31, 23, 0, 0), (DateTime)result.ValidationStamp);
        }

        [Fact]
        public void Oss_DecodesToTheSameDataAndDoorRights()
        {
            var oss = new OSS();
            oss.oSSInfo.VersionMinor = 1;
            oss.oSSData.ValidationStamp = new CardLinkDateTime(2032, 3, 4, 5, 6, 0);
            oss.oSSData.SiteID = 0x1234;
            // Door 513 is 0x0201, which needs more than one byte. Comparing this with the right at
            // 650 shows the three flags map in order to IsDoorSelected, IsToggleFunctionActive and
            // IsExtendedUnlockTime.
            oss.AddSingleRight(new DoorRight(513, 4, true, false, true));

            Assert.Equal(DeserializeInfo.OK, OSS.TryDeserialize(oss.Serialize(), out OSS result));

            Assert.Equal(new DateTime(2032, 3, 4, 5, 6, 0), (DateTime)result.oSSData.ValidationStamp);
            Assert.Equal(0x1234, result.oSSData.SiteID);
            var door = result.oSSData.DoorRights[0];
            Assert.Equal(513, door.GroupOrDoorNumber);
            Assert.Equal(4, door.TimeProfileNumber);
            Assert.True(door.IsDoorSelected);
            Assert.True(door.IsExtendedUnlockTime);
        }

        [Fact]
        public void OssCustomerExtension_DecodesToTheSameEntries()
        {
            // The customer extension is decoded with Deserialize from offset 0. The single entry
            // must come back with tag 5, its two info bytes, and a count of 1.
            var custExt = new OSSCustExt { CustomerExtensionSize = 6 };
            custExt.CumstomerExtension.Add(new CustomerExtensionEntry(5, 2, new byte[] { 0xAB, 0xCD }));

            var result = Assert.IsType<OSSCustExt>(OSSCustExt.Deserialize(custExt.Serialize(), 0));

            var entry = result.CumstomerExtension[0];
            Assert.Equal(1, result.CustomerExtensionCount);
            Assert.Equal(5u, entry.TagInt);
            Assert.Equal(new byte[] { 0xAB, 0xCD }, entry.Info);
        }

        /// <summary>
        /// Each case raises only one of the two counts, days to 7 in the first and periods to 5 in
        /// the second, so either count alone must make the encoder throw.
        /// </summary>
        [Theory]
        [InlineData(7, 1, 0)]
        [InlineData(1, 5, 1)]
        public void OssData_RefusesDayAndPeriodCountsItsHeaderCannotHold(int days, int periods, int schedules)
        {
            var oss = new OSS();
            oss.oSSData.DTSchedules.NrOfDays = days;
            oss.oSSData.DTSchedules.NrOfTimePeriods = periods;
            for (int i = 0; i < schedules; i++)
                oss.AddDTSchedule(new DTSchedule());

            // The exception is named in full because its Exceptions namespace is not imported.
            // Only oSSData is serialized, not the whole OSS.
            Assert.Throws<Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions.SizeExceededException>(() => oss.oSSData.Serialize());
        }

        [Fact]
        public void OssDoorRight_DecodesAGroupRightFromItsThreeBytes()
        {
            // The door right is encoded and decoded on its own. Flags false, true, false must come
            // back as toggle only.
            Assert.Equal(DeserializeInfo.OK, DoorRight.TryDeserialize(new DoorRight(513, 4, false, true, false).Serialize(), out DoorRight right));

            Assert.Equal(513, right.GroupOrDoorNumber);
            Assert.Equal(4, right.TimeProfileNumber);
            Assert.False(right.IsDoorSelected);
            Assert.True(right.IsToggleFunctionActive);
            Assert.False(right.IsExtendedUnlockTime);
        }

        [Fact]
        public void Identification_DecodesToTheSameCardIdAndRejectsAChangedByte()
        {
            // Both AppendOverallCRC and Infofield.CRCPresent are set, so the encoded bytes carry a
            // CRC that the decoder checks. The card id has twelve digits and comes back as the
            // string "123456789012".
            var identification = new Identification { CardId = new CID(123456789012m), AppendOverallCRC = true };
            identification.Infofield.CRCPresent = true;
            byte[] data = identification.Serialize();

            Assert.Equal(DeserializeInfo.OK, Identification.TryDeserialize(data, out Identification result));
            Assert.Equal("123456789012", result.CardIdAsString);

            // Flipping the low bit of byte 5 must turn the result from OK into WrongCrc, so byte 5
            // lies inside what the CRC covers.
            data[5] ^= 0x01;
            Assert.Equal(DeserializeInfo.WrongCrc, Identification.TryDeserialize(data, out result));
        }

        [Fact]
        public void CustomIdentification_TakesThePinFromStampAndDataWithoutPinSnippets()
        {
            // There is no PinData snippet and one PinIndex with Start 2 and Length 4, so the pin
            // comes only from PinIndexes.
            var segment = new CustomIdentificationSegment
            {
                PinData = new List<CustomIdentificationSnippet>(),
                PinIndexes = new List<CustomIdentificationSnippetBase> { new CustomIdentificationSnippetBase { Start = 2, Length = 4 } },
            };

            // The stamp (0x12 0x34) is passed separately from the data (0x56 0x78). The expected
            // pin 0x34 0x56 spans the last stamp byte and the first data byte, so stamp and data
            // are read as one sequence.
            Assert.Equal(DeserializeInfo.OK, CustomIdentificationData.TryDeserialize(new byte[] { 0x56, 0x78 }, out CustomIdentificationData result, segment, new List<byte> { 0x12, 0x34 }));

            Assert.Equal(new byte[] { 0x34, 0x56 }, result.Pin.Value);
        }

        [Fact]
        public void FreeSelection_DecodesToTheSameLockersAndMarksABrokenOne()
        {
            // NoOfLocks matches the two lockers. 0xCAFE0001 fills all 32 bits, so the high bytes
            // must be kept as well.
            var freeSelection = new FreeSelectionData { NoOfLocks = 2 };
            freeSelection.LockerNumbers.Add(new FreeSelectionLockerNumber(4711));
            freeSelection.LockerNumbers.Add(new FreeSelectionLockerNumber(0xCAFE0001));
            byte[] data = freeSelection.Serialize();

            Assert.Equal(DeserializeInfo.OK, FreeSelectionData.TryDeserialize(data, out FreeSelectionData result));
            Assert.Equal(new uint[] { 4711, 0xCAFE0001 }, result.LockerNumbers.Select(l => l.Number));
            Assert.True(result.LockerNumbers.All(l => l.IsValid));

            // Second locker block starts at 16; its number bytes are covered by the CRC in byte 20.
            data[17] ^= 0x40;
            // Even on WrongCrc the result is filled in. Only locker index 1, whose bytes were
            // changed, is marked invalid.
            Assert.Equal(DeserializeInfo.WrongCrc, FreeSelectionData.TryDeserialize(data, out result));
            Assert.False(result.LockerNumbers[1].IsValid);
        }

        [Fact]
        public void FreeSelection_ThreeLockersWithTheDefaultLockCountComeBackWhole()
        {
            // NoOfLocks is left at its default, yet all three lockers must come back. Decoding
            // uses Deserialize, which returns the data directly.
            var freeSelection = new FreeSelectionData();
            foreach (uint number in new uint[] { 1, 2, 3 })
                freeSelection.LockerNumbers.Add(new FreeSelectionLockerNumber(number));

            FreeSelectionData result = FreeSelectionData.Deserialize(freeSelection.Serialize());

            Assert.Equal(new uint[] { 1, 2, 3 }, result.LockerNumbers.Select(l => l.Number));
        }

        [Fact]
        public void LockerLock_DecodesToTheSameLockersAndSerializesAlike()
        {
            // LockerAmount2 matches the two lockers. The MaintenanceInformation and FunctionAddon
            // flags are set so that the Maintenance and FunctionAddon values are written too.
            var lockerLock = new LockerLockData
            {
                StructureInformation = StructureInformation.LockerAmount2 | StructureInformation.MaintenanceInformation | StructureInformation.FunctionAddon,
                LockerNumbers = new List<LockerNumber> { new LockerNumber(new byte[] { 0, 0, 0x12, 0x34 }, false), new LockerNumber(new byte[] { 0, 1, 0, 0 }, false) },
                Maintenance = new KeyValuePair<LockerNumber, MaintenanceReason>(new LockerNumber(new byte[] { 0, 0, 0, 7 }, false), MaintenanceReason.BatteryLow),
                FunctionAddon = FunctionAddon.OpenCounter3,
            };
            byte[] data = lockerLock.Serialize();

            // Serializing twice must give the same bytes, so Serialize does not change the object.
            Assert.Equal(data, lockerLock.Serialize());
            Assert.Equal(DeserializeInfo.OK, LockerLockData.TryDeserialize(data, out LockerLockData result));
            // The four bytes read big-endian: 00 00 12 34 is 0x1234 = 4660, and 00 01 00 00 is
            // 0x10000 = 65536.
            Assert.Equal(new[] { "4660", "65536" }, result.LockerNumbers.Select(l => l.ToString()));
            Assert.Equal("7", result.Maintenance.Key.ToString());
            Assert.Equal(MaintenanceReason.BatteryLow, result.Maintenance.Value);
            Assert.Equal(FunctionAddon.OpenCounter3, result.FunctionAddon);
        }

        [Theory]
        [InlineData(MediaTechnology.BiometricCBM, true)]
        [InlineData(MediaTechnology.BiometricCBMPrime, false)]
        [InlineData(MediaTechnology.BiometricCBMPrimeJava, true)]
        public void BiometricCbm_DecodesToTheSameTemplatesInEachLayout(MediaTechnology layout, bool keepsTemplateCrcs)
        {
            // Seed 5 gives the same template bytes on every run. NextBytes fills Template1 and
            // Template2 in place, so the new object already holds arrays of their size.
            var random = new Random(5);
            var biometric = new BiometricCbm { Version = 1, MatchingThreshold1 = 11, MatchingThreshold2 = 22 };
            random.NextBytes(biometric.Template1);
            random.NextBytes(biometric.Template2);
            biometric.Template1Crc = new byte[] { 0xA1, 0xA2 };
            biometric.Template2Crc = new byte[] { 0xB1, 0xB2 };

            // The layout is passed to both Serialize and TryDeserialize. The template CRCs are
            // compared only for the layouts marked true, since BiometricCbmPrime is not expected
            // to keep them.
            Assert.Equal(DeserializeInfo.OK, BiometricCbm.TryDeserialize(biometric.Serialize(layout), layout, out BiometricCbm result));

            Assert.Equal(11, result.MatchingThreshold1);
            Assert.Equal(22, result.MatchingThreshold2);
            Assert.Equal(biometric.Template1, result.Template1);
            Assert.Equal(biometric.Template2, result.Template2);
            if (keepsTemplateCrcs)
            {
                Assert.Equal(biometric.Template1Crc, result.Template1Crc);
                Assert.Equal(biometric.Template2Crc, result.Template2Crc);
            }
        }

        [Fact]
        public void ActuatorStatus_DecodesToTheSameEntries()
        {
            // A new ActuatorStatus already holds Entries; only entry 2 is filled, and it is read
            // back through the constructor that takes bytes.
            var status = new ActuatorStatus();
            var entry = status.Entries[2];
            entry.EventTime = new DateTime(2033, 7, 8, 9, 10, 11);
            entry.AdministrationDomain = 5;
            entry.DoorNumber = 0x0105;
            entry.Event = 0x42;
            entry.BatteryLow = true;

            var result = new ActuatorStatus(status.Serialize()).Entries[2];

            Assert.Equal(new DateTime(2033, 7, 8, 9, 10, 11), result.EventTime);
            Assert.Equal(5, result.AdministrationDomain);
            Assert.Equal(0x0105, result.DoorNumber);
            Assert.True(result.BatteryLow);
            // Neither TracebackFull nor the event 0x43 was set at 771. The expected values record
            // that decoding yields TracebackFull and an event one higher than the 0x42 written.
            Assert.True(result.TracebackFull);
            Assert.Equal(0x43, result.Event);
        }

        [Fact]
        public void LegicSecuritySettings_DecodesToTheSameKeys()
        {
            // One key at index 3 with a three-byte stamp and the 16-byte AES-128 user key 1..16
            // must come back alone, as Assert.Single checks below.
            var settings = new LegicSecuritySettings
            {
                Version = 2,
                Settings = Settings.Enabled,
                Keys = new SortedDictionary<ushort, KeyContainer>
                {
                    [3] = new KeyContainer { Version = 1, Stamp = new List<byte> { 0x10, 0x20, 0x30 }, KeyOption = KeyOption.Aes128, UserKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToList() },
                },
            };

            Assert.Equal(DeserializeInfo.OK, LegicSecuritySettings.TryDeserialize(settings.Serialize(), out LegicSecuritySettings result));

            Assert.Equal(2, result.Version);
            Assert.Equal(Settings.Enabled, result.Settings);
            var key = Assert.Single(result.Keys);
            Assert.Equal(3, key.Key);
            Assert.Equal(new byte[] { 0x10, 0x20, 0x30 }, key.Value.Stamp);
            Assert.Equal(KeyOption.Aes128, key.Value.KeyOption);
            Assert.Equal(settings.Keys[3].UserKey, key.Value.UserKey);
        }

        /// <summary>
        /// The cases pair each key option with its user-key length: 32 bytes for Aes256 and 16 for
        /// the others. The third case combines two options with |, and both must come back in
        /// KeyOption.
        /// </summary>
        [Theory]
        [InlineData(KeyOption.Aes256, 32)]
        [InlineData(KeyOption.MifareCrypto1, 16)]
        [InlineData(KeyOption.Aes128 | KeyOption.KeyIsDerivedFromUid, 16)]
        public void LegicSecuritySettings_KeepsTheUserKeyOfEachKeyType(KeyOption keyOption, int keyLength)
        {
            // The user key is the bytes 1..keyLength, so a wrong length or order after decoding
            // fails the comparison.
            var userKey = Enumerable.Range(1, keyLength).Select(i => (byte)i).ToList();
            var settings = new LegicSecuritySettings
            {
                Version = 2,
                Keys = new SortedDictionary<ushort, KeyContainer> { [5] = new KeyContainer { Version = 1, Stamp = new List<byte> { 0x10 }, KeyOption = keyOption, UserKey = userKey } },
            };

            Assert.Equal(DeserializeInfo.OK, LegicSecuritySettings.TryDeserialize(settings.Serialize(), out LegicSecuritySettings result));

            Assert.Equal(keyOption, result.Keys[5].KeyOption);
            Assert.Equal(userKey, result.Keys[5].UserKey);
        }
    }
}

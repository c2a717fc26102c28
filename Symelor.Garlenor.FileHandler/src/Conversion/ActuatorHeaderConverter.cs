/*
 * Converts the HEADER block of actuator data between its tagged binary form and an ActuatorHeader,
 * for four kinds of object: ActuatorFile, ActuatorStatistics, ActuatorTraceback and
 * ActuatorFeedback. Reading goes through GetHeader, which walks the header's sub-blocks and
 * decodes each known tag into the header, mostly as little-endian integers, enum bytes and
 * even-length strings. Only for an ActuatorFile does it pass unknown tags on to
 * ExtensionTagsConverter. Writing goes through the private ToBlock, which appends a new HEADER
 * block to the enclosing SymelorFile and fills it with fixed-size sub-tags. For an ActuatorFile,
 * PrepareToSerialize first sorts the file's media, blacklist and day collections in place;
 * ActuatorStatistics is read but never written.
 */
using System;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Extensions;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// Holds no fields, so every call works only on the block and target object it is given.
    /// </summary>
    internal class ActuatorHeaderConverter : IConverter<ActuatorFile>, IConverter<ActuatorStatistics>, IConverter<ActuatorTraceback>, IConverter<ActuatorFeedback>
    {
        #region IConverter<ActuatorFile> Members

        /// <summary>
        /// Each ToObject compares block.TagIdentifier against this value and leaves the target
        /// untouched for any other block.
        /// </summary>
        public string TagIdentifier => "HEADER";

        public int SequenceIndex => 0;

        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            // The Logger.IsOn check comes first, so MethodBase.GetCurrentMethod, a reflection
            // call, runs only when logging is on.
            if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod());

            // Runs before any early return, so the caller's validationResult has been through
            // EnsureNotNull even when the block is skipped.
            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf carries only Data and no SubBlocks, so only a non-leaf HEADER block can be
            // parsed.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier) return;

            // The file itself is passed so that tags GetHeader does not recognise can be handed to
            // ExtensionTagsConverter and stored on that file.
            actuatorFile.Header = GetHeader(block, ref validationResult, actuatorFile);
        }

        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            // PrepareToSerialize sorts the file's collections in place, so serialising changes the
            // caller's ActuatorFile as well as filling the block.
            PrepareToSerialize(actuatorFile);
            ToBlock(actuatorFile.Header, block);
        }

        public void ToObject(Block block, ActuatorStatistics statistics, ref ValidationResult validationResult)
        {
            if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod());

            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != TagIdentifier) return;

            // Passing null as the file means tags outside the known header set are silently
            // dropped rather than routed to extension handling; the traceback and feedback readers
            // below do the same.
            statistics.Header = GetHeader(block, ref validationResult, null);
        }

        public void ToBlock(ActuatorStatistics statistics, Block block) {
            // Not supported
        }

        public void ToObject(Block block, ActuatorTraceback traceback, ref ValidationResult validationResult)
        {
            if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod());

            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != TagIdentifier) return;

            traceback.Header = GetHeader(block, ref validationResult, null);
        }

        public void ToBlock(ActuatorTraceback traceback, Block block)
        {
            // Traceback and feedback headers are written without the sorting step, which applies
            // only to ActuatorFile collections.
            ToBlock(traceback.Header, block);
        }

        public void ToObject(Block block, ActuatorFeedback feedback, ref ValidationResult validationResult)
        {
            if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod());

            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != TagIdentifier) return;

            feedback.Header = GetHeader(block, ref validationResult, null);
        }

        public void ToBlock(ActuatorFeedback feedback, Block block)
        {
            ToBlock(feedback.Header, block);
        }

        #endregion IConverter<ActuatorFile> Members

        #region internal

        /// <summary>
        /// Calls SortForDownloading on every sortable collection of the file before it is written.
        /// Blacklist, CabinetLock with its MaintenanceMedias, and HolidaySpecialdaysBlocks may be
        /// null and are then skipped.
        /// </summary>
        private static void PrepareToSerialize(ActuatorFile actuatorFile)
        {
            if (actuatorFile.Blacklist != null)
            {
                actuatorFile.Blacklist.SortForDownloading();
            }

            if (actuatorFile.CabinetLock != null && actuatorFile.CabinetLock.MaintenanceMedias != null)
            {
                actuatorFile.CabinetLock.MaintenanceMedias.SortForDownloading();
            }

            // These six collections are dereferenced without a null check, so they must be
            // non-null on any ActuatorFile passed to ToBlock.
            actuatorFile.UserMedias.SortForDownloading();
            actuatorFile.UserMediasMultiOutput.SortForDownloading();
            actuatorFile.MasterMediaBs.SortForDownloading();

            actuatorFile.Holidays.SortForDownloading();
            actuatorFile.SpecialDays1.SortForDownloading();
            actuatorFile.SpecialDays2.SortForDownloading();

            if (actuatorFile.HolidaySpecialdaysBlocks != null)
            {
                foreach (var block in actuatorFile.HolidaySpecialdaysBlocks)
                {
                    // Tolerate empty array items
                    if (block == null) continue;

                    // Each non-null item's own three day lists get the same sorting as the
                    // file-level lists above.
                    block.SpecialDays1.SortForDownloading();
                    block.SpecialDays2.SortForDownloading();
                    block.Holidays.SortForDownloading();
                }
            }
        }

        /// <summary>
        /// Builds a fresh ActuatorHeader from the sub-blocks of headerBlock. Tags may appear in any
        /// order. A tag that appears twice overwrites the earlier value, and a missing tag leaves
        /// its property at the ActuatorHeader default. actuatorFile may be null; it is used only
        /// for unknown tags.
        /// </summary>
        private ActuatorHeader GetHeader(Block headerBlock, ref ValidationResult validationResult, ActuatorFile actuatorFile)
        {
            var header = new ActuatorHeader();
            // These three licence parts can arrive as separate tags in any order, so they are
            // collected here and combined only after the loop.
            byte? licenceSystemVersion = null;
            SystemLevel? systemLevel = null;
            FunctionFlags? functionFlags = null;

            foreach (var tag in headerBlock.SubBlocks)
            {
                // Each tag is parsed inside its own try, so one malformed tag cannot stop the
                // remaining tags from being read.
                try
                {
                    switch (tag.TagIdentifier)
                    {
                        case "CRYPTO_TYPE":
                            // The crypto type is only checked and logged, never stored, so
                            // header.CryptoType keeps its default after reading.
                            var ct = (CryptoType)tag.Data[0];
                            if (ct != CryptoType.None && Logger.IsOn)
                            {
                                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, $"Encryption type {ct} is not supported.");
                            }
                            break;

                        case "FILE_TYPE":
                            // Single-byte enum tags read only Data[0]; the trailing zero byte that
                            // ToBlock writes after such values is ignored.
                            header.FileType = (FileType)tag.Data[0];
                            break;

                        case "MODIFIED":
                            // Zero stands for no timestamp. For example, a value of 0 gives null,
                            // a value up to TimeStamp.MaxSeconds becomes a TimeStamp, and anything
                            // larger adds a Warning issue against the header and also gives null.
                            var m = tag.Data.ToUInt32LittleEndian();
                            if (m == 0)
                            {
                                header.Modified = null;
                            }
                            else if (m <= TimeStamp.MaxSeconds)
                            {
                                header.Modified = new TimeStamp(m);
                            }
                            else
                            {
                                ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Warning, header, nameof(ActuatorHeader.Modified), tag.Tag, $"Modified TimeStamp value is too large.");
                                header.Modified = null;
                            }
                            break;

                        case "FILE_VERSION":
                            header.FileVersion = tag.Data.ToUInt16LittleEndian();
                            break;

                        case "ACTUATOR_NAME":
                            // ACTUATOR_NAME, KEYPLAN and PROGRAMMING_MASTER_NAME are decoded with
                            // ActuatorFile.StringEncodingPage through ToAsciiStringEven.
                            header.Name = tag.Data.ToAsciiStringEven(ActuatorFile.StringEncodingPage);
                            break;

                        case "KEYPLAN":
                            var keyplan = tag.Data.ToAsciiStringEven(ActuatorFile.StringEncodingPage);
                            // Empty and absent key plans both become null; ToBlock writes null as
                            // twelve zero bytes.
                            if (string.IsNullOrEmpty(keyplan))
                            {
                                header.KeyPlanName = null;
                                break;
                            }
                            header.KeyPlanName = keyplan;
                            break;

                        case "DEVICE_ID":
                            header.DeviceId = tag.Data.ToUInt16LittleEndian();
                            break;

                        case "SALT":
                            header.Salt = tag.Data;
                            break;

                        case "ACTUATOR_SERIAL_NB":
                            // A serial number of 0 means none and is stored as null; ToBlock
                            // writes null back as four zero bytes, so the value round-trips.
                            var sn = tag.Data.ToUInt32LittleEndian();
                            if (sn == 0)
                            {
                                header.SerialNumber = null;
                            }
                            else
                            {
                                header.SerialNumber = sn;
                            }
                            break;

                        case "ACTUATOR_GUID":
                            var guidData = tag.Data;
                            // Sixteen zero bytes mean no GUID. Otherwise new Guid(byte[]) needs
                            // exactly 16 bytes and throws on any other length, which the catch
                            // below logs.
                            header.Guid = guidData.ConsistsOfZeros(16) ? (Guid?)null : new Guid(guidData);
                            break;

                        case "CONFIGURATION_HASH":
                            header.ConfigurationHash = tag.Data.ToInt32LittleEndian();
                            break;

                        case "BATTERY_LEVEL":
                            var batteryInfo = tag.Data;
                            // Six zero bytes mean no battery data. Otherwise three consecutive
                            // little-endian ushorts are read as actual, low and full level, and
                            // ActuatorBatteryInfo derives the single BatteryLevel stored on the
                            // header.
                            if (batteryInfo.ConsistsOfZeros(6))
                            {
                                header.BatteryLevel = null;
                            }
                            else
                            {
                                // startIndex is passed by ref and advanced by each read, so the
                                // three ushorts come from successive positions in the same array.
                                var startIndex = 0;

                                var actuatorBatteryInfo = new ActuatorBatteryInfo
                                {
                                    ActualLevel = batteryInfo.ToUInt16LittleEndian(ref startIndex),
                                    LowLevel = batteryInfo.ToUInt16LittleEndian(ref startIndex),
                                    FullLevel = batteryInfo.ToUInt16LittleEndian(ref startIndex),
                                };
                                header.BatteryLevel = actuatorBatteryInfo.BatteryLevel;
                            }

                            // The raw six bytes are kept alongside the derived level, because
                            // ToBlock writes BatteryInfo back unchanged rather than rebuilding it
                            // from BatteryLevel.
                            header.BatteryInfo = batteryInfo.ConsistsOfZeros(6) ? null : batteryInfo;
                            break;

                        case "BATTERY_TYPE":
                            header.BatteryType = (BatteryType)tag.Data[0];
                            break;

                        case "BATTERY_QUANTITY":
                            header.BatteryQuantity = tag.Data[0];
                            break;

                        case "FILE_STATUS":
                            header.FileStatus = (FileStatus)tag.Data[0];
                            break;

                        case "INFO_DATA":
                            header.InfoData = (AdditionalFeature)tag.Data.ToUInt32LittleEndian();
                            break;

                        case "PROGRAMMING_MASTER_UID":
                            var startigIndex = 0;
                            // On failure the Error issue is recorded against the tag and its Data
                            // rather than the header, and ProgrammingMasterUid stays unset.
                            if (tag.Data.TryDeserialize(ref startigIndex, out UID uid))
                            {
                                header.ProgrammingMasterUid = uid;
                            }
                            else
                            {
                                ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Error, tag, nameof(Block.Data), tag.Tag, "A tag could not be deserialized.");
                            }
                            break;

                        case "PROGRAMMING_MASTER_TYPE":
                            header.ProgrammingMasterType = (ProgrammingMasterType)tag.Data[0];
                            break;

                        case "PROGRAMMING_MASTER_NAME":
                            header.ProgrammingMasterName = tag.Data.ToAsciiStringEven(ActuatorFile.StringEncodingPage);
                            break;

                        case "SPC":
                            header.Spc = tag.Data.ToUInt32LittleEndian();
                            break;

                        case "SPC_MODE":
                            header.SpcMode = (SpcMode)tag.Data[0];
                            break;

                        case "FILE_COUNTER":
                            header.FileCounter = tag.Data.ToUInt32LittleEndian();
                            break;

                        case "SPECIAL_CONFIG":
                            var startIndex2 = 0;
                            // Read through the same ToBoolean extension whose counterpart
                            // ToByteArray writes the two-byte SPECIAL_CONFIG buffer in ToBlock.
                            header.IsSpecialConfiguration = tag.Data.ToBoolean(ref startIndex2);
                            break;

                        case "FIRMWARE_VERSION":
                            // Unlike the other strings, the firmware version is decoded as
                            // big-endian UTF-16.
                            header.FirmwareVersion = tag.Data.ToAsciiStringEven(StringEncoding.Utf16BE);
                            break;

                        case "SYSTEM_LEVEL_VERSION":
                            // These three tags only fill the locals; without all three,
                            // LicenceInfo is not created.
                            licenceSystemVersion = tag.Data[0];
                            break;

                        case "SYSTEM_LEVEL":
                            systemLevel = (SystemLevel)tag.Data[0];
                            break;

                        case "FUNCTION_FLAGS":
                            functionFlags = (FunctionFlags)tag.Data.ToUInt16LittleEndian();
                            break;

                        case "CONNECTED_PERIPHERY":
                            header.ConnectedPeriphery = (Periphery)tag.Data.ToUInt16LittleEndian();
                            break;

                        default:
                            // Unknown tags reach extension handling only when an ActuatorFile was
                            // supplied; for statistics, traceback and feedback they are ignored.
                            if (actuatorFile != null)
                            {
                                ExtensionTagsConverter.Convert(tag, actuatorFile, ref validationResult);
                            }
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Any exception from a single tag, such as Data[0] on an empty array or a GUID
                    // of the wrong length, is only logged, not added to validationResult. Parsing
                    // then moves on to the next tag, and the property keeps whatever it held
                    // before.
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, $"A tag could not be deserialized. Tag: {tag.TagIdentifier}; Exception: {exception}");
                    }
                }
            }

            // LicenceInfo is all or nothing: if any one of the three parts is missing, it stays at
            // its default.
            if (licenceSystemVersion.HasValue && systemLevel.HasValue && functionFlags.HasValue)
            {
                header.LicenceInfo = new ActuatorLicenceInfo
                {
                    Version = licenceSystemVersion.Value,
                    SystemLevel = systemLevel.Value,
                    FunctionFlags = functionFlags.Value
                };
            }

            return header;
        }

        /// <summary>
        /// Writes the header as a fixed sequence of sub-tags under a new HEADER block. Null values
        /// are written as zero-filled data of the tag's usual size, so that GetHeader reads most of
        /// them back as null. Single-byte values are followed by a zero byte so each sub-tag's data
        /// is two bytes long.
        /// </summary>
        private void ToBlock(ActuatorHeader header, Block block)
        {
            // The HEADER block is added to block.SymelorFile, not to block itself. Its sub-tags
            // are then added to this new block.
            var tb = new Block(TagInfo.InstanceActuator);
            // Tag values are looked up by name in TagInfo.InstanceActuator; a name missing from
            // that table would make this indexer call fail.
            tb.TagValue = TagInfo.InstanceActuator["HEADER"].TagValue;
            block.SymelorFile.AddSubBlock(tb);

            var _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["CRYPTO_TYPE"].TagValue;
            // Writes header.CryptoType, a property GetHeader never sets, so a read-then-write pair
            // emits the header's default crypto type.
            _tb.Data = new[] { (byte)header.CryptoType, (byte)0 }; ;
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["FILE_TYPE"].TagValue;
            _tb.Data = new[] { (byte)header.FileType, (byte)0 }; ;
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["MODIFIED"].TagValue;
            if (header.Modified.HasValue)
            {
                // A missing timestamp becomes four zero bytes, which GetHeader maps back to null.
                _tb.Data = header.Modified.Value.TotalSeconds.ToByteArrayLittleEndian();
            }
            else
            {
                _tb.Data = new byte[4];
            }
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["FILE_VERSION"].TagValue;
            // The constant 2 is written whatever header.FileVersion holds.
            _tb.Data = ((ushort)2).ToByteArrayLittleEndian();
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["ACTUATOR_NAME"].TagValue;
            _tb.Data = header.Name.ToAsciiByteArrayEvenZeroTerminated(ActuatorFile.StringEncodingPage);
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["KEYPLAN"].TagValue;
            if (!string.IsNullOrEmpty(header.KeyPlanName))
            {
                // The key plan is written at a fixed 0x0C, that is 12, bytes, the same size as the
                // zero-filled data used when it is empty.
                _tb.Data = header.KeyPlanName.ToAsciiByteArrayFixLength(ActuatorFile.StringEncodingPage, 0x0C);
            }
            else
            {
                _tb.Data = new byte[12];
            }
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["DEVICE_ID"].TagValue;
            _tb.Data = Convert.ToUInt16(header.DeviceId).ToByteArrayLittleEndian();
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["SALT"].TagValue;
            var salt = header.Salt;
            // The salt goes into a zero-initialised 8-byte buffer. A null or empty salt, or one
            // longer than 8 bytes, is written as 8 zero bytes. For example, a 5-byte salt gives
            // those bytes followed by the untouched zeros, if ToByteArray writes only the salt's
            // own bytes.
            if (salt != null && salt.Length > 0 && salt.Length <= 8)
            {
                var index = 0;
                var bufferSalt = new byte[8];
                salt.ToByteArray(bufferSalt, ref index);
                _tb.Data = bufferSalt;
            }
            else
            {
                _tb.Data = new byte[8];
            }
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["ACTUATOR_SERIAL_NB"].TagValue;
            if (header.SerialNumber.HasValue)
            {
                _tb.Data = header.SerialNumber.Value.ToByteArrayLittleEndian();
            }
            else
            {
                _tb.Data = new byte[4];
            }
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["ACTUATOR_GUID"].TagValue;
            if (header.Guid.HasValue)
            {
                // Guid.ToByteArray returns 16 bytes; the null case writes 16 zeros, which
                // GetHeader turns back into null.
                _tb.Data = header.Guid.Value.ToByteArray();
            }
            else
            {
                _tb.Data = new byte[16];
            }
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["CONFIGURATION_HASH"].TagValue;
            _tb.Data = header.ConfigurationHash.ToByteArrayLittleEndian();
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["BATTERY_LEVEL"].TagValue;
            // The raw battery bytes captured by GetHeader are written back as they are;
            // BatteryLevel is not used here.
            _tb.Data = (header.BatteryInfo == null) ? new byte[6] : header.BatteryInfo;
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["BATTERY_TYPE"].TagValue;
            // A null BatteryType, like a null BatteryQuantity below, is written as the byte 0xff.
            // GetHeader casts that byte back to a value and not to null.
            _tb.Data = new[] { (byte)header.BatteryType.GetValueOrDefault((BatteryType)0xff), (byte)0 };
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["BATTERY_QUANTITY"].TagValue;
            _tb.Data = new[] { (byte)((header.BatteryQuantity == null) ? 0xff : header.BatteryQuantity), (byte)0 };
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["FILE_STATUS"].TagValue;
            _tb.Data = new[] { (byte)header.FileStatus, (byte)0 };
            tb.AddSubBlock(_tb);

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["INFO_DATA"].TagValue;
            _tb.Data = ((uint)header.InfoData).ToByteArrayLittleEndian();
            tb.AddSubBlock(_tb);

            // The programming master UID and name are written only when present; the master type
            // is always written.
            if (header.ProgrammingMasterUid != null)
            {
                tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "PROGRAMMING_MASTER_UID", header.ProgrammingMasterUid.Serialize()));
            }

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["PROGRAMMING_MASTER_TYPE"].TagValue;
            _tb.Data = new[] { (byte)header.ProgrammingMasterType, (byte)0 };
            tb.AddSubBlock(_tb);

            if (header.ProgrammingMasterName != null)
            {
                tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "PROGRAMMING_MASTER_NAME", header.ProgrammingMasterName.ToAsciiByteArrayEvenZeroTerminated(ActuatorFile.StringEncodingPage)));
            }
            // From here the three-argument Block constructor takes the tag name and data directly
            // instead of setting TagValue and Data separately.
            tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "SPC", Convert.ToUInt32(header.Spc).ToByteArrayLittleEndian()));
            tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "SPC_MODE", new[] { (byte)header.SpcMode, (byte)0 }));
            tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "FILE_COUNTER", Convert.ToUInt32(header.FileCounter).ToByteArrayLittleEndian()));
            // A two-byte buffer keeps SPECIAL_CONFIG even-length; the boolean is serialised at
            // index 0 and the second byte stays zero.
            var bufferSpecialBoolean = new byte[2];
            var bufferSpecialBooleanIndex = 0;
            Convert.ToBoolean(header.IsSpecialConfiguration).ToByteArray(bufferSpecialBoolean, ref bufferSpecialBooleanIndex);
            tb.AddSubBlock(new Block(TagInfo.InstanceActuator, "SPECIAL_CONFIG", bufferSpecialBoolean));

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["FIRMWARE_VERSION"].TagValue;
            // Fourteen zero bytes are written whatever header.FirmwareVersion holds.
            _tb.Data = new byte[14];
            tb.AddSubBlock(_tb);

            // The three licence tags are written together or not at all, matching GetHeader, which
            // rebuilds LicenceInfo only when it finds all three.
            if (header.LicenceInfo != null)
            {
                _tb = new Block(TagInfo.InstanceActuator);
                _tb.TagValue = TagInfo.InstanceActuator["SYSTEM_LEVEL_VERSION"].TagValue;
                _tb.Data = new[] { header.LicenceInfo.Version, (byte)0 };
                tb.AddSubBlock(_tb);
                _tb = new Block(TagInfo.InstanceActuator);
                _tb.TagValue = TagInfo.InstanceActuator["SYSTEM_LEVEL"].TagValue;
                _tb.Data = new[] { (byte)header.LicenceInfo.SystemLevel, (byte)0 };
                tb.AddSubBlock(_tb);
                _tb = new Block(TagInfo.InstanceActuator);
                _tb.TagValue = TagInfo.InstanceActuator["FUNCTION_FLAGS"].TagValue;
                _tb.Data = ((ushort)header.LicenceInfo.FunctionFlags).ToByteArrayLittleEndian();
                tb.AddSubBlock(_tb);
            }

            _tb = new Block(TagInfo.InstanceActuator);
            _tb.TagValue = TagInfo.InstanceActuator["CONNECTED_PERIPHERY"].TagValue;
            // A null ConnectedPeriphery is written as two zero bytes. GetHeader reads that as the
            // zero Periphery value, not as null.
            _tb.Data = (header.ConnectedPeriphery == null) ? new byte[2] : ((ushort)header.ConnectedPeriphery).ToByteArrayLittleEndian();
            tb.AddSubBlock(_tb);
        }
        #endregion internal
    }
}

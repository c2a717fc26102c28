/*
 * Converts the actuator's card-link settings between an ActuatorCardLink and an ACT_CARD_LINK
 * block in which each sub-block holds one setting. ToObject switches on each sub-block tag and
 * decodes 16-bit little-endian values, validation durations in hours, a door-group bit mask with a
 * time profile per group, flags and a terminal lag in days. Unknown tags go to
 * ExtensionTagsConverter. ToBlock writes the same tags back in a fixed order into a new block
 * added to the SymelorFile. Both methods must agree on the door-group layout:
 * DoorGroupsBitFieldLength bytes of mask, then one profile byte per group.
 */
using System;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;
using ValidationSeverity = Symelor.Garlenor.DTO.Validation.ValidationSeverity;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorCardLinkConverter: IConverter<ActuatorFile>
    {
        #region Properties

        /// <summary>
        /// This is the size in bytes of the door-group bit mask (64 bytes, so 512 groups). It is
        /// also the offset where the per-group time-profile bytes begin.
        /// </summary>
        private const int DoorGroupsBitFieldLength = 64;

        public string TagIdentifier
        {
            get
            {
                return "ACT_CARD_LINK";
            }
        }

        public int SequenceIndex
        {
            get
            {
                return 5;
            }
        }

        #endregion

        #region Methods

        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            // ensure validation result object
            ValidationResult.EnsureNotNull(ref validationResult);

            // Leaf blocks and blocks with another tag are ignored, and actuatorFile.CardLink is
            // left as it was.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            ActuatorCardLink actuatorCardLink = new ActuatorCardLink();

            // A malformed sub-block throws inside its own try, is logged and skipped, and the
            // settings it carries keep their defaults.
            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {   
                    byte[] data = subBlock.Data;
                    // These are scratch variables shared by the switch cases. Index is reset by
                    // each case that reads with a running offset.
                    int Index, bitFieldStart, bitFieldMax;
                    ushort doorGroupIndex;

                    string tagIdentifier = subBlock.TagIdentifier;
                    switch(tagIdentifier)
                    {
                        case "CLS_ADMIN_AREA_INDEX":
                            actuatorCardLink.AdministrationAreaIndex = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_ACTUATOR_INDEX":
                            actuatorCardLink.ActuatorIndex = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_VALID_END_HOUR":
                            actuatorCardLink.ValidationEndHour = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_VALID_DUR_INDEX":
                            actuatorCardLink.ActuatorValidationDurationIndex = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_TRACEBACK_FULL_THRESHOLD":
                            actuatorCardLink.TracebackFullThresholdPercent = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_VALID_DURATION":
                            // The payload is an index and a duration in whole hours, both 16-bit.
                            // For example, bytes 02 00 18 00 give index 2 and 24 hours. Each such
                            // sub-block appends one entry, so repeated tags build up the list.
                            Index = 0;
                            ushort valueIndex = data.ToUInt16LittleEndian(ref Index);
                            TimeSpan valueDuration = new TimeSpan(data.ToUInt16LittleEndian(ref Index), 0, 0);
                            actuatorCardLink.ValidationDurations.Add(
                                new ActuatorValidationDuration(valueIndex, valueDuration));
                            break;
                        case "CLS_DOOR_GROUPS":
                            int numBytes = data.Length;
                            doorGroupIndex = 0;
                            // Reading stops at the mask length or at the data length, whichever is
                            // smaller, so a short payload yields fewer groups instead of reading
                            // past the end.
                            bitFieldMax = Math.Min(DoorGroupsBitFieldLength, numBytes);
                            // This offset moves in step with doorGroupIndex, so group g takes its
                            // time profile from byte 64 + g.
                            bitFieldStart = DoorGroupsBitFieldLength;
                            for (Index = 0; Index < bitFieldMax; Index++)
                            {
                                byte bits = data[Index];
                                for (int bit = 0; bit < 8; bit++)
                                {
                                    // Bits are read least significant first. For example, mask
                                    // byte 0x05 at offset 0 sets groups 0 and 2, whose profiles
                                    // come from bytes 64 and 66.
                                    if ((bits & 0x1) > 0)
                                    {
                                        // This is the value used when the payload ends before the
                                        // profile area, for example a 64-byte mask with no profile
                                        // bytes after it.
                                        byte timeProfileIndex = byte.MaxValue;
                                        if (bitFieldStart < numBytes)
                                        {
                                            timeProfileIndex = data[bitFieldStart];
                                        }

                                        actuatorCardLink.DoorGroups.Add(new ActuatorDoorGroup(doorGroupIndex, timeProfileIndex));
                                    }

                                    bits = (byte)(bits >> 1);
                                    doorGroupIndex++;
                                    bitFieldStart++;
                                }
                            }

                            break;
                        case "CARD_LINK_VALIDATION_MODE":
                            // The enum cast does not check the value, so a number with no named
                            // member is kept as it is.
                            actuatorCardLink.ValidationMode = (CardLinkValidationMode)subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "CLS_TERMINAL_MODE":
                            Index = 0;
                            actuatorCardLink.ValidationTerminalEnabled = subBlock.Data.ToBoolean(ref Index);
                            break;
                        case "CLS_TERMINAL_LAG_TIME":
                            ushort terminalLagTimeByte = subBlock.Data.ToUInt16LittleEndian();
                            // The payload counts whole days, so 3 becomes a lag of three days.
                            actuatorCardLink.ValidationTerminalLag = new TimeSpan(terminalLagTimeByte, 0, 0, 0);
                            break;
                        case "CLS_UPDATE_ENABLE":
                            Index = 0;
                            actuatorCardLink.IsCardLinkUpdateEnabled = subBlock.Data.ToBoolean(ref Index);
                            break;
                        default:
                            // other tags than card configuration.
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch(Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Format("A tag could not be deserialized. Tag: {0}; Exception: {1}", subBlock.TagIdentifier, ex));
                    }
                }
            }

            // This assignment runs after all sub-blocks, even when some of them failed, so a
            // partly decoded link replaces whatever CardLink held before.
            actuatorFile.CardLink = actuatorCardLink;
        }

        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            ActuatorCardLink actuatorCardLink = actuatorFile.CardLink;
            if (actuatorCardLink == null)
            {
                return;
            }

            // The new ACT_CARD_LINK block is added to the SymelorFile, not under block.
            SymelorFile symelorFile = block.SymelorFile;

            // prepare byte array for door groups
            byte[] byteArray;
            int Index = 0;
            
            Block cardLinkBlock = new Block(TagInfo.InstanceActuator, TagIdentifier);
            symelorFile.AddSubBlock(cardLinkBlock);
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_ADMIN_AREA_INDEX", Convert.ToUInt16(actuatorCardLink.AdministrationAreaIndex).ToByteArrayLittleEndian()));
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_ACTUATOR_INDEX", Convert.ToUInt16(actuatorCardLink.ActuatorIndex).ToByteArrayLittleEndian()));
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_VALID_END_HOUR", Convert.ToUInt16(actuatorCardLink.ValidationEndHour).ToByteArrayLittleEndian()));
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_VALID_DUR_INDEX", Convert.ToUInt16(actuatorCardLink.ActuatorValidationDurationIndex).ToByteArrayLittleEndian()));
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_TRACEBACK_FULL_THRESHOLD", Convert.ToUInt16(actuatorCardLink.TracebackFullThresholdPercent).ToByteArrayLittleEndian()));

            // Durations are written sorted by Index, one CLS_VALID_DURATION sub-block each, which
            // matches how ToObject appends one entry per tag.
            if (actuatorCardLink.ValidationDurations.Count > 0)
            {
                foreach (ActuatorValidationDuration validationDuration in actuatorCardLink.ValidationDurations.OrderBy(iValidationDuration => iValidationDuration.Index))
                {
                    // Each duration needs 2 x ushort = 4 bytes
                    byteArray = new byte[4];
                    Index = 0;
                    Convert.ToUInt16(validationDuration.Index).ToByteArrayLittleEndian(byteArray, ref Index);
                    // Convert.ToUInt16 rounds TotalHours to the nearest whole hour, with ties
                    // going to even, so 90 minutes is written as 2 hours. More than 65535 hours
                    // throws OverflowException.
                    Convert.ToUInt16(validationDuration.Duration.TotalHours).ToByteArrayLittleEndian(byteArray, ref Index);
                    cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_VALID_DURATION", byteArray));
                }
            }

            // Set the last bits of bit mask initially to 0xFF to indicate that entry is not set
            byteArray = new byte[64 + 512]; // bit mask + time profiles
            // Bytes 64 to 575 are the 512 profile slots (576 = 64 + 512). Groups that are not in
            // the list keep 0xFF here, and their mask bits stay clear.
            for(int i = DoorGroupsBitFieldLength; i < 576; i++)
            {
                byteArray[i] = 0xFF;
            }

            if (actuatorCardLink.DoorGroups != null)
            {
                foreach (ActuatorDoorGroup doorGroup in actuatorCardLink.DoorGroups)
                {
                    var doorGroupIndex = doorGroup.Index;

                    // A group index picks its mask byte by index / 8 and its bit by index % 8. For
                    // example, index 10 sets bit 2 of byte 1 and puts its profile at byte 74.
                    // Indices must lie in 0–511 to fit the array.
                    Index = doorGroupIndex >> 3;
                    int bitIndex = doorGroupIndex & 0x7;
                    byteArray[Index] |= (byte)(1 << bitIndex);

                    byteArray[DoorGroupsBitFieldLength + doorGroupIndex] = doorGroup.TimeProfileIndex;
                }
            }
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_DOOR_GROUPS", byteArray));

            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CARD_LINK_VALIDATION_MODE", Convert.ToUInt16(actuatorCardLink.ValidationMode).ToByteArrayLittleEndian()));

            // The boolean is written into a two-byte field, and any byte not written stays zero.
            byteArray = new byte[2];
            Index = 0;
            Convert.ToBoolean(actuatorCardLink.ValidationTerminalEnabled).ToByteArray(byteArray, ref Index);
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_TERMINAL_MODE", byteArray));

            // A missing lag is written as two zero bytes, which ToObject reads back as a zero-day
            // lag rather than as no value.
            if (actuatorCardLink.ValidationTerminalLag.HasValue)
            {
                // Convert.ToUInt16 rounds TotalDays to a whole number of days.
                cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_TERMINAL_LAG_TIME", Convert.ToUInt16(actuatorCardLink.ValidationTerminalLag.Value.TotalDays).ToByteArrayLittleEndian()));
            }
            else
            {
                cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_TERMINAL_LAG_TIME", new byte[2]));
            }

            byteArray = new byte[2];
            Index = 0;
            Convert.ToBoolean(actuatorCardLink.IsCardLinkUpdateEnabled).ToByteArray(byteArray, ref Index);
            cardLinkBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "CLS_UPDATE_ENABLE", byteArray));
        }

        #endregion
    }
}

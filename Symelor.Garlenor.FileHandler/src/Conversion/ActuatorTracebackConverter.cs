/*
 * Decodes and encodes the actuator traceback log, a packed run of 17-byte records carried in the
 * ACT_TRCB_DATA sub-block of an ACT_TRACEBACK block. A main record holds an event code,
 * additional-info flags, a source/media nibble pair, a 10-byte UID field and a 32-bit
 * little-endian timestamp. When its flags include ADD_INFO_AND_SUB_EVENT_CODE, the next record
 * must be an additional record with event code 0xB1, and ToObject drops any main record whose
 * partner is missing or does not match. ToBlock writes the records back in list order, each
 * followed by its attached additional record, and pads the total to an even length that ToObject's
 * length arithmetic allows for. UID fields go through Serialize and TryDeserialize from
 * ConversionExtensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;
using ValidationSeverity = Symelor.Garlenor.DTO.Validation.ValidationSeverity;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorTracebackConverter: IConverter<ActuatorTraceback>
    {
        #region Properties

        /// <summary>
        /// A main entry is 1 + 1 + 1 + 10 + 4 bytes, and an additional entry is 1 + 1 + 7 + 8
        /// bytes.
        /// </summary>
        private const int EntryDataLength = 17;

        public string TagIdentifier
        {
            get
            {
                return "ACT_TRACEBACK";
            }
        }

        public int SequenceIndex
        {
            get { return 0; }
        }

        #endregion

        #region Methods

        public void ToObject(Block block, ActuatorTraceback actuatorTraceback, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            // ensure validation result object
            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            // Exceptions are caught per sub-block, so a failure part way keeps the entries already
            // added to actuatorTraceback.Entries and gives up the rest of that sub-block's data.
            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    byte[] data = subBlock.Data;

                    string tagIdentifier = subBlock.TagIdentifier;
                    switch(tagIdentifier)
                    {
                        case "ACT_TRCB_DATA":
                            int index = 0;
                            int remainingBytes = 0;
                            int lastInclCompleteEntry = -1;
                            bool expectingAdditionalEntry = false;

                            if (data != null)
                            {
                                // This is the count of leftover bytes after the whole records,
                                // minus the single pad byte that ToBlock adds when the record
                                // count is odd. For 52 bytes, 52 % 17 = 1 minus 3 % 2 = 1 gives 0
                                // leftover. For 51 bytes, the result is 0 - 1 = -1.
                                remainingBytes = data.Length % EntryDataLength - data.Length / EntryDataLength % 2;
                                // This is the start offset of the last whole record. For 52 bytes
                                // it is 52 - 0 - 17 = 35, so records start at 0, 17 and 34, and
                                // the loop ends when index reaches 51. For null data it stays -1
                                // and nothing is read.
                                lastInclCompleteEntry = data.Length - remainingBytes - EntryDataLength;
                            }

                            ActuatorTracebackEntry lastEntry = null;
                            // Each pass uses exactly 17 bytes: either a main record, or an
                            // additional record when the previous main record asked for one.
                            while (index <= lastInclCompleteEntry)
                            {
                                if (!expectingAdditionalEntry)
                                {
                                    // The previous main record asked for an additional record, but
                                    // the one read after it did not match, so it is removed before
                                    // a new main record starts.
                                    if (lastEntry != null && lastEntry.HasAdditionalEntry &&
                                        lastEntry.AdditionalTracebackEntry == null)
                                    {
                                        actuatorTraceback.Entries.Remove(lastEntry);

                                        if (Logger.IsOn)
                                        {
                                            var sb = new StringBuilder();
                                            lastEntry.Append(sb);
                                            var logMessage = sb.ToString();
                                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Concat("TraceBack entry without additional data removed: ", logMessage));
                                        }
                                    }

                                    ActuatorTracebackEntry tracebackEntry = new ActuatorTracebackEntry();
                                    lastEntry = tracebackEntry;
                                    tracebackEntry.EventCode = data[index++];

                                    // A record with 0xB1, the code the additional-record branch
                                    // requires, here sits where a main record was expected. It is
                                    // logged as hex and skipped whole. Because this entry was
                                    // never added and never flagged, the removal check above
                                    // ignores it.
                                    if (tracebackEntry.EventCode == 0xB1)
                                    {
                                        // Skip unknown traceback events, the reader in the actuator may not know the respective event code
                                        index--;
                                        // With index stepped back over the event code, ToByteArray
                                        // reads and skips the whole 17-byte record that the hex
                                        // dump logs.
                                        string HEXString = data.ToByteArray(ref index, EntryDataLength).ToHexStringDebugBigEndian();
                                        if (Logger.IsOn)
                                        {
                                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "Additional TraceBack data discarded: " + HEXString);
                                        }
                                        continue;
                                    }

                                    AdditionalEventInfo additionalEventInfo = (AdditionalEventInfo)data[index++];
                                    tracebackEntry.AdditionalEventInfo = additionalEventInfo;
                                    tracebackEntry.HasAdditionalEntry = additionalEventInfo.HasFlag(AdditionalEventInfo.ADD_INFO_AND_SUB_EVENT_CODE) && tracebackEntry.EventCode != 0xB1;
                                    // The next pass reads the following 17 bytes as this entry's
                                    // additional record.
                                    expectingAdditionalEntry = tracebackEntry.HasAdditionalEntry;

                                    byte sourceAndMediaTechnology = data[index++];
                                    // The low nibble is the source and the high nibble is the
                                    // media technology, so 0x31 gives source 1 and media 3.
                                    tracebackEntry.Source = (ActuatorTracebackSource)(byte)(sourceAndMediaTechnology & 0xF);
                                    tracebackEntry.MediaTechnology = (byte)(sourceAndMediaTechnology >> 4);

                                    // check for empty value
                                    if (!data.ConsistsOfZeros(index, 10))
                                    {
                                        UID uid;
                                        // TryDeserialize drops the leading zero bytes of the
                                        // 10-byte field but keeps at least four bytes. It advances
                                        // index by 10 only when it succeeds.
                                        if (data.TryDeserialize(ref index, out uid))
                                        {
                                            // For key sources, the UID is wrapped as a CID, and
                                            // the media-technology nibble is reused as the key
                                            // index type.
                                            if (tracebackEntry.Source == ActuatorTracebackSource.KEY)
                                            {
                                                tracebackEntry.Uid = new CID(uid.Value, true);
                                                ((CID)tracebackEntry.Uid).UsedKeyIndex = (DTO.Enumerations.ApplyingKeyType)tracebackEntry.MediaTechnology;
                                            }
                                            else
                                            {
                                                tracebackEntry.Uid = uid;
                                            }
                                        }
                                        else
                                        {
                                            // A failed read leaves index where it was, so the
                                            // field is skipped here to keep the record aligned.
                                            index += 10;

                                            ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Warning, subBlock, "Data", subBlock.Tag,
                                                string.Concat("A tag could not be deserialized. Start index: ", index));
                                        }
                                    }
                                    else
                                    {
                                        // An all-zero UID field leaves Uid null, which matches how
                                        // ToBlock writes a null Uid.
                                        index += 10;
                                    }

                                    // The value is clamped to TimeStamp.MaxSeconds so that an
                                    // out-of-range value still builds a TimeStamp.
                                    uint tracebackEntryTime = Math.Min(data.ToUInt32LittleEndian(ref index), TimeStamp.MaxSeconds);
                                    tracebackEntry.DateTime = new TimeStamp(tracebackEntryTime);

                                    // An entry is added before its additional record is read, and
                                    // a later mismatch or the end of the data removes it again.
                                    actuatorTraceback.Entries.Add(tracebackEntry);

                                    var logMessageEntryReceived = string.Format(DateTime.Now.ToLongTimeString() + " TraceBackEntry received: EventCode={0:X2}, AdditionalEventInfo={1}, SourceAndMediaTechnology={2:X2}",
                                        tracebackEntry.EventCode, additionalEventInfo, sourceAndMediaTechnology);
                                    if (Logger.IsOn)
                                    {
                                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, logMessageEntryReceived);
                                    }
                                }
                                else
                                {
                                    // The flag is cleared first, so the next pass reads a main
                                    // record whether or not this additional record matches.
                                    expectingAdditionalEntry = false;

                                    ActuatorAdditionalTracebackEntry additionalTracebackEntry = new ActuatorAdditionalTracebackEntry();
                                    // The fields are fixed in size: event code, sub-event code, 7
                                    // output-bit bytes and 8 reserved bytes.
                                    additionalTracebackEntry.EventCode = data[index++];
                                    additionalTracebackEntry.SubEventCode = data[index++];
                                    additionalTracebackEntry.OutputBits = data.ToByteArray(ref index, 7);
                                    additionalTracebackEntry.RFU = data.ToByteArray(ref index, 8);

                                    // set the additional entry to the current traceback entry only if this is actually an additional entry and has a matching eventcode
                                    if (additionalTracebackEntry.EventCode == 0xB1)
                                    {
                                        lastEntry.AdditionalTracebackEntry = additionalTracebackEntry;
                                    }
                                    else if (Logger.IsOn)
                                    {
                                        var sb = new StringBuilder();
                                        additionalTracebackEntry.Append(sb);
                                        var logMessage = sb.ToString();
                                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Concat("Is not an 'additional' TraceBack entry: ", logMessage));
                                    }

                                    var logMessageAdditionalEntryReceived = string.Format(DateTime.Now.ToLongTimeString() + " AdditionalTraceBackEntry received: EventCode={0:X2}, SubEventCode={1:X2}, OutputBits={2}",
                                        additionalTracebackEntry.EventCode, additionalTracebackEntry.SubEventCode, additionalTracebackEntry.OutputBits.ToHexStringDebugBigEndian());
                                    if (Logger.IsOn)
                                    {
                                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, logMessageAdditionalEntryReceived);
                                    }
                                }
                            }

                            // The last entry, even if complete, needs an additional entry, so remove and ignore it
                            ActuatorTracebackEntry lastLoggedEntry = actuatorTraceback.Entries.LastOrDefault();
                            if (lastLoggedEntry != null && lastLoggedEntry.HasAdditionalEntry && lastLoggedEntry.AdditionalTracebackEntry == null)
                            {
                                actuatorTraceback.Entries.Remove(lastLoggedEntry);

                                if (Logger.IsOn)
                                {
                                    var sb = new StringBuilder();
                                    lastLoggedEntry.Append(sb);
                                    string logMessage = sb.ToString();
                                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Concat("Last TraceBack entry removed (additional data missing): ", logMessage));
                                }
                            }

                            // Add validation issue if the remaining data is not a complete entry.
                            if (remainingBytes > 1)
                            {
                                // Only leftovers of more than one byte are reported. 37 bytes give
                                // 37 % 17 = 3 minus 2 % 2 = 0, so 3 bytes are reported, while 35
                                // bytes give 1 and raise nothing.
                                ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Info, subBlock, "Data", subBlock.Tag,
                                    string.Concat("Incomplete traceback entry at the end with ", remainingBytes, " bytes"));
                            }
                            break;
                        default:
                            // Sub-blocks with other tags are skipped and are not handed to
                            // extension-tag handling.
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
        }

        /// <summary>
        /// Writes nothing when there are no entries. Entries are written 17 bytes each, and an
        /// entry flagged with additional info is followed by its 17-byte additional entry.
        /// </summary>
        public void ToBlock(ActuatorTraceback actuatorTraceback, Block block)
        {
            if (actuatorTraceback != null && actuatorTraceback.Entries != null && actuatorTraceback.Entries.Count > 0)
            {
                // The ACT_TRACEBACK block is added to the SymelorFile, not under block.
                SymelorFile symelorFile = block.SymelorFile;
                Block tracebackBlock = new Block(TagInfo.InstanceActuator, TagIdentifier);
                symelorFile.AddSubBlock(tracebackBlock);

                // The size counts main entries plus attached additional records, 17 bytes each.
                // For example, 2 entries with one attached record give 3 × 17 = 51 bytes, which
                // the next line rounds up to 52.
                int entryCount = (actuatorTraceback.Entries.Count + actuatorTraceback.Entries.Count(e => e.HasAdditionalEntry && e.AdditionalTracebackEntry != null)) * EntryDataLength;
                // The pad byte stays zero, and ToObject subtracts it through its odd-count term.
                entryCount = (entryCount % 2 == 1 ? entryCount + 1 : entryCount);
                byte[] traceBackArray = new byte[entryCount];
                int index = 0;
                foreach (ActuatorTracebackEntry tracebackEntry in actuatorTraceback.Entries)
                {
                    traceBackArray[index++] = Convert.ToByte(tracebackEntry.EventCode);
                    traceBackArray[index++] = Convert.ToByte(tracebackEntry.AdditionalEventInfo);
                    // The source goes in the low nibble and the media technology in the high
                    // nibble. A media value above 15 pushes the result past one byte, and
                    // Convert.ToByte throws OverflowException.
                    traceBackArray[index++] = Convert.ToByte((Convert.ToByte(tracebackEntry.Source) & 0xF) | tracebackEntry.MediaTechnology << 4);
                    // A null Uid is written as an empty (all zero) field.
                    if (tracebackEntry.Uid != null)
                    {
                        // Serialize writes the UID right-aligned into the 10-byte field with
                        // leading zeros and advances index by 10.
                        tracebackEntry.Uid.Serialize(traceBackArray, ref index);
                    }
                    else
                    {
                        index += 10;
                    }
                    Convert.ToUInt32(tracebackEntry.DateTime.TotalSeconds).ToByteArrayLittleEndian(traceBackArray, ref index);

                    // Only attached additional records are written. An entry that is flagged but
                    // has no record is written as a main entry alone, which matches the length
                    // count above.
                    if (tracebackEntry.HasAdditionalEntry && tracebackEntry.AdditionalTracebackEntry != null)
                    {
                        ActuatorAdditionalTracebackEntry additionalEntry = tracebackEntry.AdditionalTracebackEntry;
                        traceBackArray[index++] = Convert.ToByte(additionalEntry.EventCode);
                        traceBackArray[index++] = Convert.ToByte(additionalEntry.SubEventCode);
                        WriteField(additionalEntry.OutputBits, traceBackArray, ref index, 7);
                        WriteField(additionalEntry.RFU, traceBackArray, ref index, 8);
                    }
                }

                tracebackBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_TRCB_DATA", traceBackArray));
            }
        }

        /// <summary>
        /// Copies at most length bytes from source and leaves the rest of the field zero. Index
        /// always advances by length, so the record layout stays fixed. For example, a 5-byte
        /// OutputBits fills 5 of the 7 bytes and index still moves by 7. A null source writes
        /// nothing but still advances index.
        /// </summary>
        private static void WriteField(byte[] source, byte[] target, ref int index, int length)
        {
            if (source != null)
            {
                Array.Copy(source, 0, target, index, Math.Min(source.Length, length));
            }
            index += length;
        }

        #endregion
    }
}

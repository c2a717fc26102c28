/*
 * Converts between the ACT_BLACKLIST block of a file and the Blacklist list of an ActuatorFile.
 * ToObject cuts the MIFARE_BLACKLIST payload into fixed 15-byte entries. Each entry holds a UID
 * type byte, a UID and a little-endian expiry in seconds. Any other sub-block is passed to
 * ExtensionTagsConverter. ToBlock writes the list back in the same layout, padded to an even
 * length. SequenceIndex 9 and the tag name are the values the surrounding converter contract
 * exposes for this block.
 */
namespace Symelor.Garlenor.FileHandler.Conversion
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using Symelor.Garlenor.DTO;
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.DTO.Validation;
    using Symelor.Garlenor.FileHandler.Validation;
    using Symelor.Shared.Common.Extensions;
    using Symelor.Shared.Common.Timing;
    using Symelor.Shared.Diagnostics;

    internal class ActuatorBlacklistConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// Aktueller Eintrag im Format:
        /// 1 Byte: Typ
        /// 10 Byte: Uid
        /// 4 Byte: Ablaufdatum
        /// </summary>
        private const int EntryDataLength = 15;

        public string TagIdentifier { get { return "ACT_BLACKLIST"; } }

        public int SequenceIndex { get { return 9; } }

        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod()); }

            ValidationResult.EnsureNotNull(ref validationResult);

            // Leaf blocks and blocks with any other tag are ignored, so calling this with an
            // unrelated block leaves actuatorFile unchanged.
            if (block.IsLeaf || (block.TagIdentifier != this.TagIdentifier))
            {
                return;
            }

            foreach (var subBlock in block.SubBlocks)
            {
                // Each sub-block has its own try, so an exception is only logged and the remaining
                // sub-blocks are still converted.
                try
                {
                    var tagData = subBlock.Data;

                    if (subBlock.TagIdentifier == "MIFARE_BLACKLIST")
                    {
                        const int entryDataLength = EntryDataLength;

                        var blacklistEntries = new List<ActuatorBlacklistEntry>();

                        var index = 0;

                        var entryModulo = 0;
                        var maxIndex = -1;

                        // With null data, maxIndex stays -1 and the loop never runs. With empty
                        // data, maxIndex is -15. In both cases Blacklist is replaced by an empty
                        // list.
                        if (tagData != null)
                        {
                            var entryDivision = tagData.Length / entryDataLength;

                            // The padding byte ToBlock adds after an odd entry count is subtracted
                            // here. For 3 entries stored as 46 bytes: 46/15 = 3, 46%15 = 1, 1 - 1
                            // = 0. For 32 bytes: 32/15 = 2, 32%15 = 2, 2 - 0 = 2, which is
                            // reported below. An unpadded 45 bytes gives 0 - 1 = -1.
                            entryModulo = (tagData.Length % entryDataLength) - (entryDivision % 2);

                            // maxIndex is the last offset where a full entry can start. For 46
                            // bytes it is 46 - 0 - 15 = 31, so entries are read at 0, 15 and 30.
                            maxIndex = tagData.Length - entryModulo - entryDataLength;
                        }

                        while (index <= maxIndex)
                        {
                            var blacklistEntry = new ActuatorBlacklistEntry();

                            // A type byte that TryGetTypeInfo rejects does not stop parsing. The
                            // entry is kept with UidType.Unknown.
                            if (ActuatorUserMediaConverter.TryGetTypeInfo(tagData[index++], true, out var type))
                            {
                                blacklistEntry.UidType = type;
                            }
                            else
                            {
                                blacklistEntry.UidType = UidType.Unknown;
                            }

                            // A UID field of ten zero bytes is skipped without deserializing, so
                            // that entry keeps the default Uid.
                            if (!tagData.ConsistsOfZeros(index, 10))
                            {
                                if (ConversionExtensions.TryDeserialize(tagData, ref index, out UID uid))
                                {
                                    blacklistEntry.Uid = uid;
                                }
                                else
                                {
                                    // The index is advanced past the UID field before the warning
                                    // is added, so the reported start index is the offset after
                                    // it.
                                    index += 10;

                                    ActuatorValidator.AddIssue(
                                        ref validationResult,
                                        ValidationSeverity.Warning,
                                        subBlock,
                                        "Data",
                                        subBlock.Tag,
                                        "A tag could not be deserialized. Start index: " + index);
                                }
                            }
                            else
                            {
                                index += 10;
                            }

                            var blacklistExpiryDate = tagData.ToUInt32LittleEndian(ref index);

                            // The value uint.MaxValue stands for no expiry (null). Any other value
                            // is capped at TimeStamp.MaxSeconds before it becomes a TimeStamp.
                            blacklistEntry.Expires = blacklistExpiryDate == uint.MaxValue
                                ? default(TimeStamp?)
                                : new TimeStamp(Math.Min(blacklistExpiryDate, TimeStamp.MaxSeconds));

                            blacklistEntries.Add(blacklistEntry);
                        }

                        // Only a leftover of two or more bytes is reported as an error. A
                        // remainder of 1 is accepted as padding without an issue.
                        if (entryModulo > 1)
                        {
                            ActuatorValidator.AddIssue(
                                ref validationResult,
                                ValidationSeverity.Error,
                                subBlock,
                                "Data",
                                subBlock.Tag,
                                "Incomplete blacklist entry at the end with " + entryModulo + " bytes");
                        }

                        actuatorFile.Blacklist = blacklistEntries;
                    }
                    else
                    {
                        ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "A tag could not be deserialized. Tag: " + subBlock.TagIdentifier + "; Exception: " + ex); }
                }
            }
        }

        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            // In Gateway access mode with DoNotOverwriteBlacklist set, no ACT_BLACKLIST block is
            // written at all.
            if ((actuatorFile.AccessMode == AccessMode.Gateway) && actuatorFile.DoNotOverwriteBlacklist)
            {
                return;
            }

            // A null Blacklist is written as an empty MIFARE_BLACKLIST payload rather than being
            // left out.
            var blacklist = actuatorFile.Blacklist ?? new List<ActuatorBlacklistEntry>();

            var symelorFile = block.SymelorFile;

            var bl = new Block(TagInfo.InstanceActuator, this.TagIdentifier);

            // The new block is attached to the block's SymelorFile, not to the block passed in.
            symelorFile.AddSubBlock(bl);

            var lengthWithoutModulo = blacklist.Count * EntryDataLength;

            // The payload length is rounded up to an even size. For 3 entries, 45 bytes become 46
            // and the last byte stays zero, which ToObject discards.
            var lengthModulo = lengthWithoutModulo % 2;

            var data = new byte[lengthWithoutModulo + lengthModulo];

            var index = 0;

            foreach (var blacklistEntry in blacklist)
            {
                // Einfügen des UidType
                data[index++] = Convert.ToByte(ActuatorUserMediaConverter.GetTypeInfoByte(blacklistEntry.UidType));

                blacklistEntry.Uid.Serialize(data, ref index);

                // A missing expiry is written as uint.MaxValue, which ToObject reads back as null.
                Convert.ToUInt32(!blacklistEntry.Expires.HasValue ? uint.MaxValue : blacklistEntry.Expires.Value.TotalSeconds).ToByteArrayLittleEndian(data, ref index);
            }

            bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "MIFARE_BLACKLIST", data));
        }
    }
}

/*
 * Converts an actuator's RF configuration between a tagged block of binary sub-blocks and the
 * MIFARE search groups, LEGIC advant stamps, LEGIC advant settings and formatted-ID slots of an
 * ActuatorFile. ToObject decodes each known sub-block of a matching block into the file in place,
 * passes other tags to ExtensionTagsConverter, and assembles the LEGIC advant settings after the
 * loop. ToBlock builds one ACT_RF_CONFIG block under block.SymelorFile and adds a sub-block for
 * each populated section through the SerializeFor helpers. The Deserialize helpers and the inline
 * cases read those fixed little-endian layouts back. Sub-block order matters: CID indexes need the
 * stamps to be read first.
 */
namespace Symelor.Garlenor.FileHandler.Conversion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.DTO.Enumerations;
    using Symelor.Garlenor.DTO.Validation;
    using Symelor.Shared.Common.Extensions;
    using Symelor.Shared.Diagnostics;

    /// <summary>
    /// Holds no instance state; both public methods work only on their arguments and on locals they
    /// create.
    /// </summary>
    internal class ActuatorMifareFileConfigurationConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// ToObject ignores any block whose tag differs from this value, and ToBlock uses it as the
        /// tag of the block it creates.
        /// </summary>
        public string TagIdentifier => "ACT_RF_CONFIG";

        /// <summary>
        /// Fixed ordering value exposed through IConverter; nothing in this class reads it.
        /// </summary>
        public int SequenceIndex => 10;

        /// <summary>
        /// Changes actuatorFile in place. A sub-block that throws is logged and skipped, so
        /// whatever it wrote before the exception stays on the file, and the remaining sub-blocks
        /// are still processed.
        /// </summary>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block, or a block with another tag, returns at once and leaves actuatorFile
            // unchanged.
            if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            // The dedicated LEGIC advant setting tags may arrive in any order, so their values are
            // gathered in these locals and turned into one ActuatorLegicAdvantSettings only after
            // every sub-block has been read. hasLegicAdvantSettings records whether any of those
            // tags was seen.
            WirelessTechnologyPriority[] technologyPriority = null;
            WirelessTechnology activatedTechnologies = 0;
            byte? mifareItfSensitivitySetting = null;
            ushort? mifareItfPulseIntervalSetting = null;
            byte? mifareItfDynamicWaitingSetting = null;
            var hasLegicAdvantSettings = false;
            var isAnyCidModeAvailable = false;
            // Result of the packed ACT_RF_LEGIC_ADVANT_SETTINGS tag; it is used only when no
            // dedicated setting tag was present.
            ActuatorLegicAdvantSettings actuatorLegicAdvantSettingsFromLcdb = null;

            foreach (var subBlock in block.SubBlocks)
            {
                try
                {
                    var data = subBlock.Data;

                    switch (subBlock.TagIdentifier)
                    {
                        case "ACT_RF_MIFARE":
                            {
                                if (actuatorFile.MifareConfiguration == null)
                                {
                                    actuatorFile.MifareConfiguration = new ActuatorMifareConfiguration();
                                }

                                // Each group in this tag takes 23 bytes. Integer division drops
                                // the padding byte that ToBlock adds for an odd total, e.g. 70
                                // bytes give 3 groups.
                                int numberOfSearchGroups = data.Length / 23;

                                // An existing array, such as the four-slot one an earlier
                                // identification tag creates, is reused as it is and is not
                                // resized.
                                if (actuatorFile.MifareConfiguration.SearchGroups == null)
                                {
                                    actuatorFile.MifareConfiguration.SearchGroups = new ActuatorMifareSearchGroup[numberOfSearchGroups];
                                }

                                var searchGroups = actuatorFile.MifareConfiguration.SearchGroups;
                                for (int searchGroupIndex = 0; searchGroupIndex < numberOfSearchGroups; searchGroupIndex++)
                                {
                                    if (searchGroups[searchGroupIndex] == null)
                                    {
                                        searchGroups[searchGroupIndex] = new ActuatorMifareSearchGroup();
                                    }

                                    var serachGroup = searchGroups[searchGroupIndex];
                                    if (serachGroup.SearchEntries == null)
                                    {
                                        // Eight entries per group: entry 0 comes from this tag and
                                        // entries 1 to 7 come from ACT_RF_MIFARE_EX.
                                        serachGroup.SearchEntries = new ActuatorMifareSearchEntry[8];
                                    }

                                    // Entry 0 is always replaced with a new object, so anything an
                                    // earlier sub-block stored on it, such as an identification
                                    // file type, is not kept.
                                    serachGroup.SearchEntries[0] = new ActuatorMifareSearchEntry();
                                    var searchEntry = serachGroup.SearchEntries[0];

                                    // Group layout: bytes 0–1 application index, 2–3 classic
                                    // application id, 4–7 DesFire application id, 8 DesFire file
                                    // id, 9 key assignment, 10–17 site key priority, 18–22
                                    // MAD-less bit field.
                                    byte byteValue = data[(23 * searchGroupIndex) + 9];
                                    // Every branch stores the byte cast to KeyAssignment, so any
                                    // byte value is accepted.
                                    switch (byteValue)
                                    {
                                        case (byte)KeyAssignment.NoKey:
                                            serachGroup.UsedKey = KeyAssignment.NoKey;
                                            break;
                                        case (byte)KeyAssignment.NoCheck:
                                            serachGroup.UsedKey = KeyAssignment.NoCheck;
                                            break;
                                        default:
                                            serachGroup.UsedKey = (KeyAssignment)byteValue;
                                            break;
                                    }

                                    // The site key priority is read first from offset 10. The
                                    // cursor is then moved back to the group start so the entry
                                    // fields can be read from offset 0.
                                    var startIndex = 23 * searchGroupIndex + 10;
                                    serachGroup.SiteKeyPriority = data.ToByteArray(ref startIndex, 8);
                                    startIndex = 23 * searchGroupIndex;
                                    searchEntry.ApplicationIndex = data.ToUInt16LittleEndian(ref startIndex);
                                    searchEntry.ClassicApplicationId = data.ToUInt16LittleEndian(ref startIndex);

                                    // After the two 16-bit reads the cursor sits at group offset
                                    // 4, so startIndex + 3 is offset 7, the most significant byte
                                    // of the little-endian DesFire id. Bit 7 of that byte marks
                                    // DesFire file parameters: bits 0–3 hold the key number, bits
                                    // 4–5 the communication mode, and bit 6 is clear for a
                                    // standard data file.
                                    if ((data[startIndex + 3] & 0x80) != 0)
                                    {
                                        searchEntry.DesFireFileParam = new ActuatorDesFireFileParam
                                            {
                                                DesFireKeyNumber = (byte)(data[startIndex + 3] & 0x0f),
                                                DesFireCommunicationEncryptionMode = (MifareCommunicationEncryption)((data[startIndex + 3] & 0x30) >> 4),
                                                UseStandardDataFile = (data[startIndex + 3] & 0x40) == 0
                                            };
                                        // The flag byte is zeroed before the 32-bit read, so
                                        // DesFireApplicationId keeps only the low three bytes. For
                                        // example, bytes 01 02 03 85 give id 0x030201 with key
                                        // number 5 and a standard data file.
                                        data[startIndex + 3] = 0;
                                    }

                                    searchEntry.DesFireApplicationId = data.ToUInt32LittleEndian(ref startIndex);
                                    searchEntry.DesFireFileId = data[startIndex];
                                    // The indexed read of the file id does not move the cursor,
                                    // which stays at offset 8, so adding 10 lands on offset 18,
                                    // the five-byte MAD-less bit field.
                                    startIndex += 10;
                                    searchEntry.ClassicMadLessBitField = data.ToByteArray(ref startIndex, 5);
                                }

                                break;
                            }
                        case "ACT_RF_MIFARE_EX":
                            {
                                if (actuatorFile.MifareConfiguration == null)
                                {
                                    actuatorFile.MifareConfiguration = new ActuatorMifareConfiguration();
                                }

                                // Each group here is 98 bytes: seven 14-byte entries (2 + 2 + 4 +
                                // 1 + 5) for entries 1 to 7.
                                int numberOfSearchGroups = data.Length / 98;

                                if (actuatorFile.MifareConfiguration.SearchGroups == null)
                                {
                                    actuatorFile.MifareConfiguration.SearchGroups = new ActuatorMifareSearchGroup[numberOfSearchGroups];
                                }

                                var searchGroups = actuatorFile.MifareConfiguration.SearchGroups;
                                // A single cursor runs through the whole payload, so groups are
                                // read back to back with no per-group offset.
                                var dataStartIndex = 0;
                                for (int searchGroupIndex = 0; searchGroupIndex < numberOfSearchGroups; searchGroupIndex++)
                                {
                                    if (searchGroups[searchGroupIndex] == null)
                                    {
                                        searchGroups[searchGroupIndex] = new ActuatorMifareSearchGroup();
                                    }

                                    var searchGroup = searchGroups[searchGroupIndex];
                                    if (searchGroup.SearchEntries == null)
                                    {
                                        searchGroup.SearchEntries = new ActuatorMifareSearchEntry[8];
                                    }

                                    var searchEntries = searchGroup.SearchEntries;
                                    // Entries 1 to 7 are replaced with new objects; entry 0 is
                                    // left to ACT_RF_MIFARE.
                                    for (int searchEntryIndex = 1; searchEntryIndex < 8; searchEntryIndex++)
                                    {
                                        var searchEntry = new ActuatorMifareSearchEntry();
                                        searchEntry.ApplicationIndex = data.ToUInt16LittleEndian(ref dataStartIndex);
                                        searchEntry.ClassicApplicationId = data.ToUInt16LittleEndian(ref dataStartIndex);

                                        // Same DesFire flag byte as in ACT_RF_MIFARE, at offset 7
                                        // of the entry, and it is cleared before the 32-bit read
                                        // for the same reason.
                                        if ((data[dataStartIndex + 3] & 0x80) != 0)
                                        {
                                            searchEntry.DesFireFileParam = new ActuatorDesFireFileParam
                                                {
                                                    DesFireKeyNumber = (byte)(data[dataStartIndex + 3] & 0x0f),
                                                    DesFireCommunicationEncryptionMode = (MifareCommunicationEncryption)((data[dataStartIndex + 3] & 0x30) >> 4),
                                                    UseStandardDataFile = (data[dataStartIndex + 3] & 0x40) == 0
                                                };
                                            data[dataStartIndex + 3] = 0;
                                        }

                                        searchEntry.DesFireApplicationId = data.ToUInt32LittleEndian(ref dataStartIndex);
                                        searchEntry.DesFireFileId = data[dataStartIndex];
                                        // This entry layout has no key or site key bytes, so the
                                        // bit field follows the file id directly.
                                        dataStartIndex++;
                                        searchEntry.ClassicMadLessBitField = data.ToByteArray(ref dataStartIndex, 5);
                                        searchEntries[searchEntryIndex] = searchEntry;
                                    }
                                }

                                break;
                            }
                        case "ACT_RF_MIFARE_IDENTIFICATION":
                            {
                                // A payload shorter than 8 bytes is skipped; continue moves
                                // straight on to the next sub-block.
                                if (data.Length < 8)
                                {
                                    continue;
                                }

                                if (actuatorFile.MifareConfiguration == null)
                                {
                                    actuatorFile.MifareConfiguration = new ActuatorMifareConfiguration();
                                }

                                if (actuatorFile.MifareConfiguration.SearchGroups == null)
                                {
                                    // Identification types belong to the fourth search group, so
                                    // four slots are created when no array exists yet.
                                    actuatorFile.MifareConfiguration.SearchGroups = new ActuatorMifareSearchGroup[4];
                                }

                                if (actuatorFile.MifareConfiguration.SearchGroups[3] == null)
                                {
                                    actuatorFile.MifareConfiguration.SearchGroups[3] = new ActuatorMifareSearchGroup();
                                }

                                if (actuatorFile.MifareConfiguration.SearchGroups[3].SearchEntries == null)
                                {
                                    actuatorFile.MifareConfiguration.SearchGroups[3].SearchEntries = new ActuatorMifareSearchEntry[8];
                                }

                                // Byte n gives the identification type of entry n. The two MIFARE
                                // tags replace entry objects, so these types survive only when
                                // this tag follows them, which is the order ToBlock writes.
                                for (int searchEntryIndex = 0; searchEntryIndex < 8; searchEntryIndex++)
                                {
                                    if (actuatorFile.MifareConfiguration.SearchGroups[3].SearchEntries[searchEntryIndex] == null)
                                    {
                                        actuatorFile.MifareConfiguration.SearchGroups[3].SearchEntries[searchEntryIndex] = new ActuatorMifareSearchEntry();
                                    }

                                    actuatorFile.MifareConfiguration.SearchGroups[3].SearchEntries[searchEntryIndex].IdentificationFileType = (IdentificationFileKindMifare)data[searchEntryIndex];
                                }

                                break;
                            }
                        case "ACT_RF_LEGIC_ADVANT_STAMPS":
                            {
                                // Returns null for a payload shorter than 176 bytes, which
                                // replaces any configuration set before.
                                actuatorFile.LegicAdvantConfiguration = DeserializeLsdbData(data, ref validationResult);
                                break;
                            }
                        case "ACT_RF_LEGIC_ADVANT_SETTINGS":
                            {
                                // Held back until the loop ends; the selection after the loop
                                // decides whether it is used.
                                actuatorLegicAdvantSettingsFromLcdb = DeserializeLcdbData(data, out isAnyCidModeAvailable, ref validationResult);
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_TECHNOLOGY_PRIORITY":
                            {
                                // Up to four priority bytes, ending at the first 0xff; e.g. 02 01
                                // FF FF gives two priorities.
                                var technologyPriorities = new List<WirelessTechnologyPriority>();
                                for (int i = 0; i < 4; i++)
                                {
                                    if (data[i] == 0xff)
                                    {
                                        break;
                                    }

                                    technologyPriorities.Add((WirelessTechnologyPriority)data[i]);
                                }

                                // An empty array, not null, when the first byte is 0xff.
                                technologyPriority = technologyPriorities.ToArray();
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_TECHNOLOGY_ACTIVATION":
                            {
                                // Two little-endian bytes read as a technology flag set.
                                activatedTechnologies = (WirelessTechnology)data.ToUInt16LittleEndian();
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_EXTENSION":
                            {
                                var extension = (ActRfLeaSettingsExtension)data[0];
                                var cidModeByteValue = ActRfLeaSettingsExtension.CidModeEnabled;
                                // This sets the same flag that DeserializeLcdbData writes through
                                // its out parameter. Which tag assigns it last depends on
                                // sub-block order, and IsAnyCidModeEnabled is copied from it at
                                // the end.
                                isAnyCidModeAvailable = extension.HasFlag(cidModeByteValue);
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_OIF_SENSITIVITY":
                            {
                                // Only the first byte is used; ToBlock writes these single-byte
                                // settings as two bytes with a trailing zero.
                                mifareItfSensitivitySetting = data[0];
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_OIF_INTERVAL":
                            {
                                mifareItfPulseIntervalSetting = data.ToUInt16LittleEndian();
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEA_SETTINGS_OIF_DYNAMIC_PERIOD":
                            {
                                mifareItfDynamicWaitingSetting = data[0];
                                hasLegicAdvantSettings = true;
                                break;
                            }
                        case "ACT_RF_LEGIC_ADVANT_CID_INDEXES":
                            {
                                // Needs StampConfigurations from ACT_RF_LEGIC_ADVANT_STAMPS, so
                                // this tag does nothing when it comes before that one. ToBlock
                                // writes the stamps first.
                                if (actuatorFile.LegicAdvantConfiguration == null)
                                {
                                    break;
                                }

                                for (int stampIndex = 0; stampIndex < actuatorFile.LegicAdvantConfiguration.StampConfigurations.Length; stampIndex++)
                                {
                                    if (actuatorFile.LegicAdvantConfiguration.StampConfigurations[stampIndex] == null)
                                    {
                                        continue;
                                    }

                                    // Stamp i takes the 20 bytes at offset i × 20; e.g. stamp 2
                                    // reads bytes 40–59. Null stamps are skipped.
                                    actuatorFile.LegicAdvantConfiguration.StampConfigurations[stampIndex].CidIndexes = DeserializeXidbData(data, stampIndex, ref validationResult);
                                }

                                break;
                            }
                        case "ACT_RF_FORMATTED_ID_FILE":
                            {
                                // 176 bytes are eight 22-byte slots. A missing or shorter payload
                                // leaves an empty list rather than null.
                                if (data == null || data.Length < 176)
                                {
                                    actuatorFile.FormattedIdConfiguration = new List<ActuatorFormattedIdConfiguration>();
                                    break;
                                }

                                actuatorFile.FormattedIdConfiguration = new List<ActuatorFormattedIdConfiguration>();
                                var startIndex = 0;
                                for (var i = 0; i < 8; i++)
                                {
                                    var tempData = new byte[22];
                                    Array.Copy(data, i * 22, tempData, 0, 22);
                                    // An all-zero slot becomes a null list entry, so list
                                    // positions stay aligned with slot numbers. A configuration
                                    // whose bytes are all zero therefore also reads back as null.
                                    if (tempData.All(b => b == 0))
                                    {
                                        actuatorFile.FormattedIdConfiguration.Add(null);
                                    }
                                    else
                                    {
                                        // startIndex is set to the slot start, since empty slots
                                        // are skipped without advancing it.
                                        startIndex = i * 22;
                                        // Slot layout: bytes 0–1 raw-data start offset (little
                                        // endian), byte 2 skipped, byte 3 raw-data length, bytes
                                        // 4–21 six three-byte sections.
                                        var fidConfiguration = new ActuatorFormattedIdConfiguration { RawDataStartOffset = data.ToUInt16LittleEndian(ref startIndex) };
                                        startIndex++;
                                        fidConfiguration.RawDataLength = data[startIndex];
                                        startIndex++;
                                        fidConfiguration.FormattedIdSections = new List<ActuatorFormattedIdSection>();
                                        // Six sections of three bytes each: start position,
                                        // length, and a flags byte with the encoding in bits 0–2
                                        // and big endian in bit 7.
                                        for (int j = 0; j <= 5; j++)
                                        {
                                            var section = new ActuatorFormattedIdSection();
                                            section.StartPositionWithinRawData = data[startIndex];
                                            startIndex++;
                                            section.FormattedIdSectionLength = data[startIndex];
                                            startIndex++;
                                            section.Encoding = (FormattedIdEncoding)(data[startIndex] & 0x7);
                                            section.BigEndian = (data[startIndex] & 0x80) != 0;
                                            startIndex++;
                                            fidConfiguration.FormattedIdSections.Add(section);
                                        }

                                        actuatorFile.FormattedIdConfiguration.Add(fidConfiguration);
                                    }
                                }

                                break;
                            }
                        default:
                            {
                                // Tags not listed above go to ExtensionTagsConverter.
                                ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    // The exception is swallowed whether or not logging is on, so one malformed
                    // sub-block does not stop the rest.
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {e}");
                    }
                }
            }

            // Any dedicated setting tag takes precedence over the packed settings tag, whose
            // result is then discarded. Settings whose tags were absent stay null, and zero for
            // the activated technologies.
            if (hasLegicAdvantSettings)
            {
                actuatorFile.LegicAdvantSettings = new ActuatorLegicAdvantSettings
                                                       {
                                                           ObjectInFieldPulseInterval = mifareItfPulseIntervalSetting,
                                                           ObjectInFieldSensitivity = mifareItfSensitivitySetting,
                                                           DynamicObjectInFieldWaitingPeriod = mifareItfDynamicWaitingSetting,
                                                           ActivatedTechnologies = activatedTechnologies,
                                                           TechnologyPriority = technologyPriority
                                                       };
                // IsAnyCidModeEnabled changes only in these two branches; without any LEGIC advant
                // settings tag it keeps its current value.
                actuatorFile.IsAnyCidModeEnabled = isAnyCidModeAvailable;
            }
            else if (actuatorLegicAdvantSettingsFromLcdb != null)
            {
                actuatorFile.LegicAdvantSettings = actuatorLegicAdvantSettingsFromLcdb;
                actuatorFile.IsAnyCidModeEnabled = isAnyCidModeAvailable;
            }
        }

        /// <summary>
        /// Writes nothing when all four sections are null. Otherwise sub-blocks are added in a
        /// fixed order, with stamps before CID indexes as ToObject needs.
        /// </summary>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            var mifareConfiguration = actuatorFile.MifareConfiguration;
            var legicAdvantConfiguration = actuatorFile.LegicAdvantConfiguration;
            var legicAdvantSettings = actuatorFile.LegicAdvantSettings;
            var formattedIdConfigurations = actuatorFile.FormattedIdConfiguration;
            var actRfConfigBlockCreationIsRequired = mifareConfiguration != null || legicAdvantConfiguration != null || legicAdvantSettings != null || formattedIdConfigurations != null;

            if (!actRfConfigBlockCreationIsRequired)
            {
                return;
            }

            // The new block is attached to block.SymelorFile, not added under block itself.
            var parentBlock = block.SymelorFile;
            var actRfConfigBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
            parentBlock.AddSubBlock(actRfConfigBlock);

            if (mifareConfiguration != null)
            {
                var numberOfSearchGroups = mifareConfiguration.SearchGroups.Length;
                var startIndex = 0;
                // 23 bytes per group, rounded up to an even length: 3 groups give 69 + 1 = 70
                // bytes and 4 groups give 92.
                var byteArray = new byte[(numberOfSearchGroups * 23) + ((numberOfSearchGroups * 23) % 2)];

                foreach (var searchGroup in mifareConfiguration.SearchGroups)
                {
                    SerializeForMcdb(searchGroup, byteArray, ref startIndex);
                }

                actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_MIFARE", byteArray));

                startIndex = 0;
                // Seven 14-byte entries per group. The size assumes each group's SearchEntries
                // holds eight entries, because SerializeForMxdb writes from index 1 to the end of
                // that array.
                byteArray = new byte[numberOfSearchGroups * 98];

                foreach (var searchGroup in mifareConfiguration.SearchGroups)
                {
                    SerializeForMxdb(searchGroup, byteArray, ref startIndex);
                }

                actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_MIFARE_EX", byteArray));

                // Identification types are written only when a fourth group exists and at least
                // one of its entries has a type. Entries without a type leave their byte zero.
                if (mifareConfiguration.SearchGroups.Length >= 4)
                {
                    if (mifareConfiguration.SearchGroups[3].SearchEntries.Any(se => se != null && se.IdentificationFileType.HasValue))
                    {
                        byteArray = new byte[8];
                        startIndex = 0;
                        foreach (var searchEntry in mifareConfiguration.SearchGroups[3].SearchEntries)
                        {
                            if (searchEntry != null)
                            {
                                if (searchEntry.IdentificationFileType.HasValue)
                                {
                                    byteArray[startIndex] = (byte)searchEntry.IdentificationFileType.Value;
                                }
                            }

                            startIndex++;
                        }

                        actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_MIFARE_IDENTIFICATION", byteArray));
                    }
                }
            }

            // Stamp buffer: 8 priority bytes, 8 per-stamp flag bytes, then eight 22-byte stamp
            // slots, so 16 + 176 = 192.
            if (legicAdvantConfiguration != null && legicAdvantConfiguration.StampConfigurations != null && legicAdvantConfiguration.StampPriority != null)
            {
                var startIndex = 0;
                var byteArray = new byte[192];
                SerializeForLsdb(legicAdvantConfiguration, byteArray, ref startIndex);
                actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEGIC_ADVANT_STAMPS", byteArray));
            }

            if (legicAdvantSettings != null)
            {
                // The supported-features flag chooses between one tag per setting and the single
                // packed ACT_RF_LEGIC_ADVANT_SETTINGS layout.
                if (Programmer1460Info.SupportedFeatures.HasFlag(SupportedProgrammerFeatures.DedicatedLegicAdvantSettings))
                {
                    if (legicAdvantSettings.TechnologyPriority != null)
                    {
                        // Unused priority positions are filled with 0xff, the terminator ToObject
                        // stops at; e.g. two priorities give p0 p1 FF FF.
                        var data = new byte[4];
                        for (var i = 0; i < 4; i++)
                        {
                            if (legicAdvantSettings.TechnologyPriority.Length > i)
                            {
                                data[i] = (byte)legicAdvantSettings.TechnologyPriority[i];
                            }
                            else
                            {
                                data[i] = 0xff;
                            }
                        }

                        actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_TECHNOLOGY_PRIORITY", data));
                    }

                    // Written whenever this branch runs, even when ActivatedTechnologies is zero.
                    var dataAsArray = ((ushort)legicAdvantSettings.ActivatedTechnologies).ToByteArrayLittleEndian();
                    actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_TECHNOLOGY_ACTIVATION", dataAsArray));

                    // The extension byte carries only the CID flag and is always written, followed
                    // by a zero byte.
                    var extension = (byte)ActRfLeaSettingsExtension.None;
                    if (actuatorFile.IsAnyCidModeEnabled)
                    {
                        extension = (byte)ActRfLeaSettingsExtension.CidModeEnabled;
                    }

                    dataAsArray = new[] { extension, (byte)0 };
                    actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_EXTENSION", dataAsArray));

                    // Optional settings get a tag only when they have a value, so ToObject leaves
                    // the missing ones null.
                    if (legicAdvantSettings.ObjectInFieldSensitivity.HasValue)
                    {
                        dataAsArray = new[] { legicAdvantSettings.ObjectInFieldSensitivity.Value, (byte)0 };
                        actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_OIF_SENSITIVITY", dataAsArray));
                    }

                    if (legicAdvantSettings.ObjectInFieldPulseInterval.HasValue)
                    {
                        dataAsArray = legicAdvantSettings.ObjectInFieldPulseInterval.Value.ToByteArrayLittleEndian();
                        actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_OIF_INTERVAL", dataAsArray));
                    }

                    if (legicAdvantSettings.DynamicObjectInFieldWaitingPeriod.HasValue)
                    {
                        dataAsArray = new[] { legicAdvantSettings.DynamicObjectInFieldWaitingPeriod.Value, (byte)0 };
                        actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEA_SETTINGS_OIF_DYNAMIC_PERIOD", dataAsArray));
                    }
                }
                else
                {
                    var startIndex = 0;
                    // 8 bytes hold the priorities, technologies and CID flag. 12 bytes add
                    // sensitivity, pulse interval and dynamic waiting period, and are used only
                    // when sensitivity and pulse interval both have values; in the 8-byte form the
                    // dynamic waiting period is not stored.
                    var specialArrayLength = 8;
                    if (legicAdvantSettings.ObjectInFieldSensitivity.HasValue)
                    {
                        // Einstellungen für Identifikation und Erkennung sollen im selben Byte-Array enthalten sein
                        if (legicAdvantSettings.ObjectInFieldPulseInterval.HasValue)
                        {
                            specialArrayLength = 12;
                        }
                    }

                    var specialArray = new byte[specialArrayLength];
                    SerializeForLcdb(legicAdvantSettings, actuatorFile.IsAnyCidModeEnabled, specialArray, ref startIndex);
                    actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEGIC_ADVANT_SETTINGS", specialArray));
                }
            }

            if (legicAdvantConfiguration != null && legicAdvantConfiguration.StampConfigurations != null && legicAdvantConfiguration.StampPriority != null)
            {
                var startIndex = 0;
                // 160 bytes: 20 CID index bytes for each of eight stamps.
                var byteArray = new byte[160];
                SerializeForXidb(legicAdvantConfiguration, byteArray, ref startIndex);
                actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_LEGIC_ADVANT_CID_INDEXES", byteArray));
            }

            if (formattedIdConfigurations != null)
            {
                var startIndex = 0;
                // Eight 22-byte slots; slots without a configuration stay zero and read back as
                // null.
                var byteArray = new byte[176];
                SerializeForFidb(formattedIdConfigurations, byteArray, ref startIndex);
                actRfConfigBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACT_RF_FORMATTED_ID_FILE", byteArray));
            }
        }

        /// <summary>
        /// Writes exactly 23 bytes for one search group in every branch, so the next group always
        /// starts 23 bytes later. A missing group or entry becomes zeros, except for the key and
        /// site key priority fields.
        /// </summary>
        private static void SerializeForMcdb(ActuatorMifareSearchGroup searchGroup, byte[] byteArray, ref int startIndex)
        {
            if (searchGroup != null && searchGroup.SearchEntries != null && searchGroup.SearchEntries.Length >= 1)
            {
                var searchEntry = searchGroup.SearchEntries[0];

                if (searchEntry != null)
                {
                    searchEntry.ApplicationIndex.ToByteArrayLittleEndian(byteArray, ref startIndex);
                    searchEntry.ClassicApplicationId.ToByteArrayLittleEndian(byteArray, ref startIndex);
                    searchEntry.DesFireApplicationId.ToByteArrayLittleEndian(byteArray, ref startIndex);

                    if (searchEntry.DesFireFileParam != null)
                    {
                        // After the 32-bit write the cursor is past the application id, so
                        // startIndex - 1 is its most significant byte. That byte is overwritten
                        // with the DesFire flag byte or zero, so only the low three bytes of the
                        // id are kept.
                        byteArray[startIndex - 1] = searchEntry.DesFireFileParam.DesFireKeyNumber;
                        // Example: key 5, mode 2 and a non-standard file give 0x05 | 0x20 | 0x40 |
                        // 0x80 = 0xE5.
                        byteArray[startIndex - 1] |= (byte)((((byte)searchEntry.DesFireFileParam.DesFireCommunicationEncryptionMode) & 3) << 4);
                        byteArray[startIndex - 1] |= (byte)(searchEntry.DesFireFileParam.UseStandardDataFile ? 0 : 0x40);
                        byteArray[startIndex - 1] |= 0x80;
                    }
                    else
                    {
                        byteArray[startIndex - 1] = 0;
                    }

                    byteArray[startIndex] = searchEntry.DesFireFileId;
                    startIndex++;
                    byteArray[startIndex] = (byte)searchGroup.UsedKey;
                    startIndex++;
                    // A missing or wrongly sized priority is written as 00 followed by seven 0xff.
                    if (searchGroup.SiteKeyPriority == null || searchGroup.SiteKeyPriority.Length != 8)
                    {
                        new byte[] { 0, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }.ToByteArray(byteArray, ref startIndex);
                    }
                    else
                    {
                        searchGroup.SiteKeyPriority.ToByteArray(byteArray, ref startIndex);
                    }

                    // Hier bewusst "if" anstelle von "?:" verwenden, da der Rückgabewert des Ternären Operators einen bool-Wert liefern würde, der Aufruf von ToByteArray() in diesem Falle fehlschlagen würde, da der Wert nicht per Referenz weiterverarbeitet werden kann
                    if (searchEntry.ClassicMadLessBitField == null || searchEntry.ClassicMadLessBitField.Length != 5)
                    {
                        new byte[5].ToByteArray(byteArray, ref startIndex);
                    }
                    else
                    {
                        searchEntry.ClassicMadLessBitField.ToByteArray(byteArray, ref startIndex);
                    }
                }
                else
                {
                    // No entry 0: bytes 0–8 stay zero, but the key byte at offset 9 is still
                    // written, so the group's key assignment survives.
                    startIndex += 9;
                    switch (searchGroup.UsedKey)
                    {
                        // NoKey is written as 0 and NoCheck as 1.
                        case KeyAssignment.NoKey:
                            byteArray[startIndex] = 0;
                            break;
                        case KeyAssignment.NoCheck:
                            byteArray[startIndex] = 1;
                            break;
                        default:
                            byteArray[startIndex] = (byte)searchGroup.UsedKey;
                            break;
                    }

                    startIndex++;
                    if (searchGroup.SiteKeyPriority == null || searchGroup.SiteKeyPriority.Length != 8)
                    {
                        new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }.ToByteArray(byteArray, ref startIndex);
                    }
                    else
                    {
                        searchGroup.SiteKeyPriority.ToByteArray(byteArray, ref startIndex);
                    }

                    // Skips the five MAD-less bytes, which stay zero.
                    startIndex += 5;
                }
            }
            else
            {
                // No group: ten zero bytes (the key byte included), eight 0xff priority bytes and
                // five zero bytes, still 23 in total.
                startIndex += 10;
                new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }.ToByteArray(byteArray, ref startIndex);
                startIndex += 5;
            }
        }

        /// <summary>
        /// Writes 14 bytes for each entry from index 1 to the end of SearchEntries, and a missing
        /// entry leaves 14 zero bytes. A missing group, or one with fewer than two entries,
        /// advances by the full 98.
        /// </summary>
        private static void SerializeForMxdb(ActuatorMifareSearchGroup searchGroup, byte[] byteArray, ref int startIndex)
        {
            if (searchGroup != null && searchGroup.SearchEntries != null && searchGroup.SearchEntries.Length >= 2)
            {
                for (int searchEntryIndex = 1; searchEntryIndex < searchGroup.SearchEntries.Length; searchEntryIndex++)
                {
                    var searchEntry = searchGroup.SearchEntries[searchEntryIndex];
                    if (searchEntry != null)
                    {
                        searchEntry.ApplicationIndex.ToByteArrayLittleEndian(byteArray, ref startIndex);
                        searchEntry.ClassicApplicationId.ToByteArrayLittleEndian(byteArray, ref startIndex);
                        searchEntry.DesFireApplicationId.ToByteArrayLittleEndian(byteArray, ref startIndex);

                        if (searchEntry.DesFireFileParam != null)
                        {
                            // Same flag byte layout as in SerializeForMcdb, overwriting the top
                            // byte of the application id just written.
                            byteArray[startIndex - 1] = searchEntry.DesFireFileParam.DesFireKeyNumber;
                            byteArray[startIndex - 1] |= (byte)((((byte)searchEntry.DesFireFileParam.DesFireCommunicationEncryptionMode) & 3) << 4);
                            byteArray[startIndex - 1] |= (byte)(searchEntry.DesFireFileParam.UseStandardDataFile ? 0 : 0x40);
                            byteArray[startIndex - 1] |= 0x80;
                        }
                        else
                        {
                            byteArray[startIndex - 1] = 0;
                        }

                        byteArray[startIndex] = searchEntry.DesFireFileId;
                        startIndex++;

                        // Hier bewusst "if" anstelle von "?:" verwenden, da der Rückgabewert des Ternären Operators einen bool-Wert liefern würde, der Aufruf von ToByteArray() in diesem Falle fehlschlagen würde, da der Wert nicht per Referenz weiterverarbeitet werden kann
                        if (searchEntry.ClassicMadLessBitField == null || searchEntry.ClassicMadLessBitField.Length != 5)
                        {
                            new byte[5].ToByteArray(byteArray, ref startIndex);
                        }
                        else
                        {
                            searchEntry.ClassicMadLessBitField.ToByteArray(byteArray, ref startIndex);
                        }
                    }
                    else
                    {
                        startIndex += 14;
                    }
                }
            }
            else
            {
                startIndex += 98;
            }
        }

        /// <summary>
        /// Resets the cursor to 0 whatever the caller passed. StampPriority fills the start of the
        /// buffer, and stamp slots begin at offset 16.
        /// </summary>
        private static void SerializeForLsdb(ActuatorLegicAdvantConfiguration configuration, byte[] byteArray, ref int startIndex)
        {
            startIndex = 0;
            configuration.StampPriority.ToByteArray(byteArray, ref startIndex);
            startIndex = 16;

            for (var stampConfigurationIndex = 0; stampConfigurationIndex < configuration.StampConfigurations.Length; stampConfigurationIndex++)
            {
                var stampConfiguration = configuration.StampConfigurations[stampConfigurationIndex];
                if (stampConfiguration != null)
                {
                    // Per-stamp flag byte at 8 + index: supported file types in bits 0–6, bit 7
                    // set when the stamp is used as a search string. It is written even for a
                    // stamp with no bytes, but that slot stays zero, and
                    // DeserializeStampConfiguration turns a zero length into a null stamp.
                    byteArray[8 + stampConfigurationIndex] = (byte)((int)stampConfiguration.SupportedFileTypes & 0x7f);

                    byteArray[8 + stampConfigurationIndex] |= (byte)(stampConfiguration.UseStampAsSearchString ? 0x80 : 0);

                    if (stampConfiguration.Stamp != null && stampConfiguration.Stamp.Length > 0)
                    {
                        byteArray[startIndex] = stampConfiguration.CardLinkFileId;
                        byteArray[startIndex + 1] = stampConfiguration.ActuatorStatusFileId;
                        byteArray[startIndex + 2] = stampConfiguration.IdentificationFileId;
                        byteArray[startIndex + 3] = stampConfiguration.TraceBackFileId;
                        byteArray[startIndex + 4] = stampConfiguration.OssFileId;
                        byteArray[startIndex + 5] = stampConfiguration.FreeSelectionFileId;
                        byteArray[startIndex + 6] = stampConfiguration.SegmentNumber;
                        startIndex += 7;

                        stampConfiguration.CardLinkFileOffset.ToByteArrayLittleEndian(byteArray, ref startIndex);

                        // The length goes in the low nibble and the identification file kind keeps
                        // only its high nibble; e.g. a 6-byte stamp with kind 0x20 gives 0x26.
                        byteArray[startIndex] = (byte)stampConfiguration.Stamp.Length;
                        byteArray[startIndex] |= (byte)(((byte)stampConfiguration.IdentificationFileKind) & 0xf0);
                        startIndex++;

                        // A copy of the cursor is used for the stamp bytes, so the slot always
                        // advances by a fixed 12 bytes whatever the stamp length: 7 + 2 + 1 + 12 =
                        // 22.
                        var startIndexMax12Bytes = startIndex;
                        stampConfiguration.Stamp.ToByteArray(byteArray, ref startIndexMax12Bytes);
                        startIndex += 12;
                    }
                    else
                    {
                        startIndex += 22;
                    }
                }
                else
                {
                    startIndex += 22;
                }
            }
        }

        /// <summary>
        /// Fills the whole buffer with 0xff first, so stamps without CID indexes and unused
        /// positions read back as 0xff. Each stamp owns a 20-byte slot, and the cursor moves past
        /// it even when the stamp is null.
        /// </summary>
        private static void SerializeForXidb(ActuatorLegicAdvantConfiguration configuration, byte[] byteArray, ref int startIndex)
        {
            const int MaxNumberOfCids = 20;
            const int StampConfigurationLength = MaxNumberOfCids;

            // CID's auf 0xff vorbelegen
            for (int fillArrayIndex = 0; fillArrayIndex < byteArray.Length; fillArrayIndex++)
            {
                byteArray[fillArrayIndex] = 0xff;
            }

            if (configuration != null)
            {
                for (int stampConfigurationIndex = 0; stampConfigurationIndex < configuration.StampConfigurations.Length; stampConfigurationIndex++)
                {
                    if (configuration.StampConfigurations[stampConfigurationIndex] != null && configuration.StampConfigurations[stampConfigurationIndex].CidIndexes != null)
                    {
                        for (int cidIndex = 0; cidIndex < configuration.StampConfigurations[stampConfigurationIndex].CidIndexes.Length; cidIndex++)
                        {
                            byteArray[startIndex + cidIndex] = configuration.StampConfigurations[stampConfigurationIndex].CidIndexes[cidIndex];
                        }
                    }

                    startIndex += StampConfigurationLength;
                }
            }
        }

        /// <summary>
        /// Layout: bytes 0–3 technology priority (padded with 0xff), 4–5 activated technologies,
        /// bit 0 of byte 6 CID mode, byte 7 left zero, byte 8 sensitivity, 9–10 pulse interval, 11
        /// dynamic waiting period. Bytes 8–11 exist only in the 12-byte buffer that ToBlock
        /// creates.
        /// </summary>
        private static void SerializeForLcdb(ActuatorLegicAdvantSettings settings, bool isAnyCidModeActive, byte[] byteArray, ref int startIndex)
        {
            // With no priority array, bytes 0–3 stay zero, and DeserializeLcdbData reads them back
            // as four priorities of value 0 rather than an empty list.
            if (settings.TechnologyPriority != null)
            {
                for (int byteArrayIndex = 0; byteArrayIndex < 4; byteArrayIndex++)
                {
                    if (settings.TechnologyPriority.Length > byteArrayIndex)
                    {
                        byteArray[byteArrayIndex] = (byte)settings.TechnologyPriority[byteArrayIndex];
                    }
                    else
                    {
                        byteArray[byteArrayIndex] = 0xff;
                    }
                }
            }

            // A fixed offset puts the technologies at bytes 4–5 whether or not priorities were
            // written.
            startIndex = 4;

            // LEGIC Advant
            ((ushort)settings.ActivatedTechnologies).ToByteArrayLittleEndian(byteArray, ref startIndex);

            // LEGIC Advant CID
            if (isAnyCidModeActive)
            {
                byteArray[6] = 0x01;
            }

            // Sensitivity and pulse interval are written together or not at all.
            if (settings.ObjectInFieldSensitivity.HasValue)
            {
                // Einstellungen für Identifikation und Erkennung sollen im selben Byte-Array enthalten sein
                if (settings.ObjectInFieldPulseInterval.HasValue)
                {
                    startIndex = 8;
                    byteArray[startIndex] = settings.ObjectInFieldSensitivity.Value;
                    startIndex++;
                    settings.ObjectInFieldPulseInterval.Value.ToByteArrayLittleEndian(byteArray, ref startIndex);
                }
            }

            // The length check keeps this write out of the 8-byte form.
            if (byteArray.Length >= 12)
            {
                if (settings.DynamicObjectInFieldWaitingPeriod.HasValue)
                {
                    byteArray[11] = settings.DynamicObjectInFieldWaitingPeriod.Value;
                }
            }
        }

        /// <summary>
        /// Serializes the specified ActuatorFormattedIdConfiguration list for console storage
        /// </summary>
        /// <param name="configurations">The configurations</param>
        /// <param name="byteArray">The resulting byte array</param>
        /// <param name="startIndex">The start index which gets incremented internally</param>
        private static void SerializeForFidb(List<ActuatorFormattedIdConfiguration> configurations, byte[] byteArray, ref int startIndex)
        {
            for (var i = 0; i < 8; i++)
            {
                if (configurations.Count > i && configurations[i] != null)
                {
                    var fidConfiguration = configurations[i];
                    fidConfiguration.RawDataStartOffset.ToByteArrayLittleEndian(byteArray, ref startIndex);
                    // Byte 2 of the slot is skipped and stays zero, matching the reader.
                    startIndex++;
                    byteArray[startIndex] = fidConfiguration.RawDataLength;
                    startIndex++;
                    if (fidConfiguration.FormattedIdSections != null)
                    {
                        for (var j = 0; j <= 5; j++)
                        {
                            if (fidConfiguration.FormattedIdSections.Count > j && fidConfiguration.FormattedIdSections[j] != null)
                            {
                                var section = fidConfiguration.FormattedIdSections[j];
                                byteArray[startIndex] = section.StartPositionWithinRawData;
                                startIndex++;
                                byteArray[startIndex] = section.FormattedIdSectionLength;
                                startIndex++;
                                var sectionValue = (byte)section.Encoding;
                                if (section.BigEndian)
                                {
                                    // Bit 7 marks big endian next to the encoding value in the low
                                    // bits; ToObject reads the encoding back from bits 0–2 only.
                                    sectionValue |= 0b_1000_0000;
                                }

                                byteArray[startIndex] = sectionValue;
                                startIndex++;
                            }
                            else
                            {
                                startIndex += 3;
                            }
                        }
                    }
                    else
                    {
                        startIndex += 18;
                    }
                }
                else
                {
                    startIndex += 22;
                }
            }
        }

        /// <summary>
        /// Needs at least 176 bytes. It reads the eight priority bytes at offset 0, then eight
        /// stamps with two cursors: one over the 22-byte slots from offset 16 and one over the
        /// per-stamp flag bytes from offset 8.
        /// </summary>
        private static ActuatorLegicAdvantConfiguration DeserializeLsdbData(byte[] byteArray, ref ValidationResult validationResult)
        {
            if (byteArray == null || byteArray.Length < 176)
            {
                return null;
            }

            var configuration = new ActuatorLegicAdvantConfiguration();
            var stampPriority = new byte[8];
            Array.Copy(byteArray, 0, stampPriority, 0, 8);
            configuration.StampPriority = stampPriority;
            var startIndex = 16;
            var fileTypesStartIndex = 8;

            configuration.StampConfigurations = new ActuatorStampConfiguration[8];
            for (var i = 0; i < 8; i++)
            {
                configuration.StampConfigurations[i] = DeserializeStampConfiguration(byteArray, ref startIndex, ref fileTypesStartIndex, ref validationResult);
            }

            return configuration;
        }

        private static ActuatorStampConfiguration DeserializeStampConfiguration(byte[] byteArray, ref int startIndex, ref int fileTypesStartIndex, ref ValidationResult validationResult)
        {
            ActuatorStampConfiguration stampConfiguration = null;
            // Offset 9 of the slot holds the stamp length in its low nibble. A length of 0 or more
            // than 12 means an empty slot: null is returned and the cursor still moves the full 22
            // bytes.
            var stampLength = byteArray[startIndex + 9] & 0x0f;
            if (stampLength > 12 || stampLength == 0)
            {
                validationResult.ToString();
                startIndex += 22;
            }
            else
            {
                stampConfiguration = new ActuatorStampConfiguration();
                byte[] stamp = new byte[stampLength];
                Array.Copy(byteArray, startIndex + 10, stamp, 0, stampLength);
                stampConfiguration.Stamp = stamp;

                stampConfiguration.CardLinkFileId = byteArray[startIndex];
                stampConfiguration.ActuatorStatusFileId = byteArray[startIndex + 1];
                stampConfiguration.IdentificationFileId = byteArray[startIndex + 2];
                stampConfiguration.TraceBackFileId = byteArray[startIndex + 3];
                stampConfiguration.OssFileId = byteArray[startIndex + 4];
                stampConfiguration.FreeSelectionFileId = byteArray[startIndex + 5];
                stampConfiguration.SegmentNumber = byteArray[startIndex + 6];
                startIndex += 7;

                stampConfiguration.CardLinkFileOffset = byteArray.ToUInt16LittleEndian(ref startIndex);

                // The identification file kind is the high nibble, kept in place rather than
                // shifted.
                stampConfiguration.IdentificationFileKind = (IdentificationFileKind)(byte)(byteArray[startIndex] & 0xf0);
                startIndex++;

                stampConfiguration.SupportedFileTypes = (LegicAdvantFileType)(byte)(byteArray[fileTypesStartIndex] & 0x7f);
                stampConfiguration.UseStampAsSearchString = (byteArray[fileTypesStartIndex] & 0x80) != 0;
                // Skips the 12-byte stamp area, already copied above, for a slot total of 22.
                startIndex += 12;
            }

            // Advanced for every stamp, empty or not, so flag byte i always belongs to slot i.
            fileTypesStartIndex++;

            return stampConfiguration;
        }

        /// <summary>
        /// Needs 8 bytes; otherwise it returns null with the CID flag false. Sensitivity and pulse
        /// interval are read only from 11 bytes on, and the dynamic waiting period only from 12, so
        /// the 8-byte form leaves all three null.
        /// </summary>
        private static ActuatorLegicAdvantSettings DeserializeLcdbData(byte[] byteArray, out bool isAnyCidModeEnabled, ref ValidationResult validationResult)
        {
            if (byteArray == null || byteArray.Length < 8)
            {
                isAnyCidModeEnabled = false;
                return null;
            }

            var settings = new ActuatorLegicAdvantSettings();

            var technologyPriorities = new List<WirelessTechnologyPriority>();
            for (var i = 0; i < 4; i++)
            {
                if (byteArray[i] == 0xff)
                {
                    break;
                }

                technologyPriorities.Add((WirelessTechnologyPriority)byteArray[i]);
            }

            settings.TechnologyPriority = technologyPriorities.ToArray();

            var startIndex = 4;
            settings.ActivatedTechnologies = (WirelessTechnology)byteArray.ToUInt16LittleEndian(ref startIndex);
            // The cursor stands at 6 after the 16-bit read, so this is bit 0 of byte 6.
            isAnyCidModeEnabled = (byteArray[startIndex] & 0x01) != 0;

            if (byteArray.Length >= 11)
            {
                startIndex = 8;
                settings.ObjectInFieldSensitivity = byteArray[startIndex];
                startIndex++;
                settings.ObjectInFieldPulseInterval = byteArray.ToUInt16LittleEndian(ref startIndex);
            }

            if (byteArray.Length >= 12)
            {
                settings.DynamicObjectInFieldWaitingPeriod = byteArray[11];
            }

            return settings;
        }

        /// <summary>
        /// startIndex is a stamp number, not a byte offset: stamp n reads the 20 bytes starting at
        /// n × 20. Returns null when the payload is shorter than 160 bytes.
        /// </summary>
        private static byte[] DeserializeXidbData(byte[] byteArray, int startIndex, ref ValidationResult validationResult)
        {
            if (byteArray == null || byteArray.Length < 160)
            {
                return null;
            }

            var cidIndexes = new byte[20];
            Array.Copy(byteArray, startIndex * cidIndexes.Length, cidIndexes, 0, cidIndexes.Length);
            return cidIndexes;
        }
    }
}

/*
 * Converts between the ACT_GENERAL block and the general settings of an ActuatorFile: bolt
 * timings, signalisation, whitelist and access mode, and three flags. ToObject dispatches on each
 * sub-block's tag and reads its Data bytes into the matching property. Tags it does not know go to
 * ExtensionTagsConverter. ToBlock writes the settings back as sub-blocks of a new ACT_GENERAL
 * block. Optional values are written only when set, and IsPinEnabled is reset on reading so that
 * its absence round-trips as null.
 */
namespace Symelor.Garlenor.FileHandler.Conversion
{
    using System;
    using System.Reflection;

    using Symelor.Garlenor.DTO;
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.DTO.Validation;
    using Symelor.Garlenor.FileHandler.Validation;
    using Symelor.Shared.Common.Extensions;
    using Symelor.Shared.Diagnostics;

    /// <summary>
    /// Class containing the functionality to convert the Interface data into a Actuator object
    /// </summary>
    internal class ActuatorGeneralConverter : IConverter<ActuatorFile>
    {
        public string TagIdentifier { get { return "ACT_GENERAL"; } }

        public int SequenceIndex { get { return 1; } }

        /// <summary>
        /// Read a given Block of the ACT_GENERAL File Sector
        /// </summary>
        /// <param name="block">
        /// Block which should be converted
        /// </param>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod()); }

            ValidationResult.EnsureNotNull(ref validationResult);

            // Leaf blocks and blocks with another tag are ignored without changing actuatorFile.
            if (block.IsLeaf || (block.TagIdentifier != this.TagIdentifier))
            {
                return;
            }

            // The following tags are optional and will not be written to file if their properties are not set.
            actuatorFile.IsPinEnabled = null;

            // Only IsPinEnabled is reset above. Every other property keeps its previous value when
            // its tag is missing from the block.
            foreach (var subBlock in block.SubBlocks)
            {
                // Each sub-block has its own try, so bad data in one tag is only logged and the
                // following tags are still read. Data too short for the indexing below is one such
                // case.
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "GEN_BOLT_OPEN_TIME":
                            {
                                // The two bytes are a little-endian count of seconds. For example,
                                // bytes 0x2C 0x01 give 300, i.e. a five-minute open duration.
                                var convertedValue = Convert.ToInt32(subBlock.Data.ToUInt16LittleEndian());
                                actuatorFile.BoltOpenDuration = new TimeSpan(0, 0, convertedValue);
                            }

                            break;
                        case "GEN_BOLT_RECREATION_TIME":
                            {
                                actuatorFile.BoltRecreationTime = new TimeSpan(0, 0, (int)subBlock.Data.ToUInt16LittleEndian());
                            }

                            break;
                        case "SIGNALISATION":
                            {
                                // Only the first byte is read. ToBlock writes these one-value tags
                                // as two little-endian bytes, so the low byte comes first.
                                actuatorFile.Signalisation = (Signalisation)subBlock.Data[0];
                            }

                            break;
                        case "WHITELIST_MODE":
                            {
                                var modeValue = subBlock.Data[0];

                                // Values above 3 are logged at Info level, but they are still cast
                                // and stored unchanged in WhitelistMode.
                                if (modeValue <= 3)
                                {
                                    actuatorFile.WhitelistMode = (WhitelistMode)subBlock.Data[0];
                                }
                                else
                                {
                                    if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Original whitelist mode value: " + modeValue); }

                                    actuatorFile.WhitelistMode = (WhitelistMode)subBlock.Data[0];
                                }
                            }

                            break;
                        case "ACCESS_MODE":
                            {
                                actuatorFile.AccessMode = (AccessMode)subBlock.Data[0];
                            }

                            break;
                        case "DATA_CONSISTENCY":
                            {
                                var index = 0;

                                actuatorFile.DoEnsureDataConsistency = subBlock.Data.ToBoolean(ref index);
                            }

                            break;
                        case "MODIFICATION_ENABLE":
                            {
                                var index = 0;

                                actuatorFile.ModificationsEnabled = subBlock.Data.ToBoolean(ref index);
                            }

                            break;
                        case "PIN_ENABLE":
                            {
                                var index = 0;
                                actuatorFile.IsPinEnabled = subBlock.Data.ToBoolean(ref index);
                            }

                            break;
                        default:
                            {
                                // Tags not handled here are passed on, together with the
                                // validation result, to ExtensionTagsConverter.
                                ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            }

                            break;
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
            // As in the other converters, the ACT_GENERAL block is attached to the file of the
            // given block, not to the block itself.
            var symelorFile = block.SymelorFile;

            var bl = new Block(TagInfo.InstanceActuator, "ACT_GENERAL");

            symelorFile.AddSubBlock(bl);

            if (actuatorFile.BoltOpenDuration != null)
            {
                // Convert.ToUInt16 on a double rounds the seconds to the nearest integer. It
                // throws OverflowException above 65535, so 90.6 seconds is stored as 91.
                bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "GEN_BOLT_OPEN_TIME", Convert.ToUInt16((double)actuatorFile.BoltOpenDuration.Value.TotalSeconds).ToByteArrayLittleEndian()));
            }

            if (actuatorFile.BoltRecreationTime != null)
            {
                var seconds = actuatorFile.BoltRecreationTime.TotalSeconds;

                // This check raises the overflow with a descriptive message before the conversion,
                // which would otherwise throw without naming the property.
                if (seconds > ushort.MaxValue)
                {
                    throw new OverflowException("BoltRecreationTime in seconds exceeds UInt16 maximum value");
                }

                bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "GEN_BOLT_RECREATION_TIME", Convert.ToUInt16(seconds).ToByteArrayLittleEndian()));
            }

            if (actuatorFile.Signalisation.HasValue)
            {
                // The value is written as a two-byte little-endian ushort. ToObject reads it back
                // from the first byte, so values above 255 would not round-trip.
                bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "SIGNALISATION", Convert.ToUInt16(actuatorFile.Signalisation.Value).ToByteArrayLittleEndian()));
            }

            // WhitelistMode and AccessMode are written every time, unlike the optional tags above.
            bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "WHITELIST_MODE", Convert.ToUInt16(actuatorFile.WhitelistMode).ToByteArrayLittleEndian()));
            bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "ACCESS_MODE", Convert.ToUInt16(actuatorFile.AccessMode).ToByteArrayLittleEndian()));

            // Each boolean tag gets a fresh two-byte buffer and a reset index, so the bytes of one
            // flag cannot carry into the next tag.
            var tagValue = new byte[2];

            var index = 0;

            actuatorFile.DoEnsureDataConsistency.ToByteArray(tagValue, ref index);
            bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "DATA_CONSISTENCY", tagValue));

            tagValue = new byte[2];

            index = 0;

            // Convert.ToBoolean is applied to ModificationsEnabled before it is serialized.
            Convert.ToBoolean(actuatorFile.ModificationsEnabled).ToByteArray(tagValue, ref index);
            bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "MODIFICATION_ENABLE", tagValue));

            // PIN_ENABLE is written only when IsPinEnabled is set, matching ToObject, which leaves
            // it null when the tag is missing.
            if (actuatorFile.IsPinEnabled != null)
            {
                tagValue = new byte[2];

                index = 0;

                Convert.ToBoolean(actuatorFile.IsPinEnabled).ToByteArray(tagValue, ref index);
                bl.AddSubBlock(new Block(TagInfo.InstanceActuator, "PIN_ENABLE", tagValue));
            }
        }
    }
}

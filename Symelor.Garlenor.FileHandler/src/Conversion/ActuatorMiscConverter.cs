using System;
using System.Text;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// Represents the class that converts the DTO object ActuatorActGeneralInfo into a GARLENOR block and back.
    /// </summary>
    internal class ActuatorMiscConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// Gets the GARLENOR tag identifier of the block that is converted into an object of type ActuatorActGeneralInfo.
        /// </summary>
        public string TagIdentifier => "ACT_MISC";

        /// <summary>
        /// Gets the sequence index of the converted object in a GARLENOR hierarchy. 
        /// Much of its importance lies in the fact that when converting an object into a block, 
        /// it forces an ordering among sub blocks when added to their corresponding parent blocks.
        /// </summary>
        public int SequenceIndex
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Converts a GARLENOR block into a DTO object including any nested sub blocks.
        /// </summary>
        /// <param name="block">The GARLENOR block that should be converted. This can be a composite block as well.</param>
        /// <param name="actuatorFile">The DTO that represents the GARLENOR block after conversion.</param>
        /// <param name="validationResult">Contains the validation results.</param>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);
            
            if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "MISC_BOLT_OPEN_TIME":
                            // Bolt open time is stored as whole seconds in an unsigned 16-bit
                            // little-endian value, 0 to 65535.
                            int seconds = Convert.ToInt32(subBlock.Data.ToUInt16LittleEndian());
                            actuatorFile.BoltOpenDuration = new TimeSpan(0, 0, seconds);
                            break;

                        case "MISC_LED_ENABLED":
                            // These values are cast without a range check, so an unknown number
                            // becomes an undefined EnabledState.
                            actuatorFile.LedEnabled = (EnabledState)subBlock.Data.ToUInt16LittleEndian();
                            break;

                        case "MISC_BUZZER_ENABLED":
                            actuatorFile.BuzzerEnabled = (EnabledState)subBlock.Data.ToUInt16LittleEndian();
                            break;

                        case "MISC_HACK_MODE_ENABLED":
                            actuatorFile.HackModeEnabled = (EnabledState)subBlock.Data.ToUInt16LittleEndian();
                            break;

                        case "MISC_MUTATION_SIGNAL":
                            var index = 0;
                            actuatorFile.MutationSignalisationEnabled = subBlock.Data.ToBoolean(ref index);
                            break;

                        default:
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Error, $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Converts a DTO object into a GARLENOR block including any nested sub blocks.
        /// </summary>
        /// <param name="actuatorFile">The DTO that should be converted.</param>
        /// <param name="block">Parent Block for Result</param>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            // Only actuator file types get an ACT_MISC block; any other type writes nothing.
            switch (actuatorFile.Header.FileType)
            {
                case FileType.ActuatorDefault:
                case FileType.ActuatorCardLinkUpdate:
                case FileType.ActuatorCardUserUpdate:
                case FileType.ActuatorConfigurationUpdate:
                case FileType.ActuatorFeedback:
                case FileType.ActuatorGeneralInfo:
                case FileType.ActuatorMaintenanceMediaUpdate:
                case FileType.ActuatorOpening:
                case FileType.ActuatorPairing:
                case FileType.ActuatorReset:
                case FileType.ActuatorServiceVersionUpdate:
                case FileType.ActuatorShift:
                case FileType.ActuatorSpecial:
                case FileType.ActuatorSynchronization:                                    
                    break;

                default:
                    return;
            }

            SymelorFile symelorFile = block.SymelorFile;

            // ACT_MISC
            Block miscActBlock = new Block(TagInfo.InstanceActuator, "ACT_MISC");
            symelorFile.AddSubBlock(miscActBlock);

            // BoltOpenDuration
            if (actuatorFile.BoltOpenDuration.HasValue)
            {
                // Convert.ToUInt16 rounds fractional seconds and throws above 65535 seconds, so a
                // duration of about 18.2 hours or more fails here.
                miscActBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MISC_BOLT_OPEN_TIME", Convert.ToUInt16(actuatorFile.BoltOpenDuration.Value.TotalSeconds).ToByteArrayLittleEndian()));
            }

            // LedEnabled
            miscActBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MISC_LED_ENABLED", ((ushort)actuatorFile.LedEnabled).ToByteArrayLittleEndian()));

            // BuzzerEnabled
            miscActBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MISC_BUZZER_ENABLED", ((ushort)actuatorFile.BuzzerEnabled).ToByteArrayLittleEndian()));

            // HackModeEnabled
            miscActBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MISC_HACK_MODE_ENABLED", ((ushort)actuatorFile.HackModeEnabled).ToByteArrayLittleEndian()));

            // MutationSignalisationEnabled
            byte[] mutationSignalisationEnabledArray = new byte[2];
            int index = 0;
            Convert.ToBoolean(actuatorFile.MutationSignalisationEnabled).ToByteArray(mutationSignalisationEnabledArray, ref index);
            miscActBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MISC_MUTATION_SIGNAL", mutationSignalisationEnabledArray));
        }
    }
}

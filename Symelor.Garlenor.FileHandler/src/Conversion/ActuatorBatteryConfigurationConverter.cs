/*
 * Converts an actuator's battery configuration between an ACT_BATTERY block, which holds one
 * packed BATTERY_CONFIG sub-block, and an ActuatorBatteryConfiguration. Serialize and
 * TryDeserialize share a layout. Byte 0 is the trigger type, and bytes 1 to 4 are the trigger time
 * in seconds, little-endian, with all zeros meaning no time. Bytes 5 to 10 are the flags,
 * compensation duration, compensation factor, signed temperature limit, sample count and sampling
 * interval. Serialize always returns 44 bytes, of which only the first 11 are set. TryDeserialize
 * needs at least 11 bytes and ignores the rest.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorBatteryConfigurationConverter : IConverter<ActuatorFile>
    {
        public string TagIdentifier => "ACT_BATTERY";
        public int SequenceIndex => 23;

        /// <summary>
        /// Reads one ACT_BATTERY block. BatteryConfiguration is replaced only when TryDeserialize
        /// succeeds, so a failed BATTERY_CONFIG keeps any earlier value. If there are several
        /// BATTERY_CONFIG tags, the last good one wins.
        /// </summary>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block or a block with another tag leaves actuatorFile unchanged.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    if (subBlock.TagIdentifier == "BATTERY_CONFIG")
                    {
                        if (TryDeserialize(subBlock.Data, out ActuatorBatteryConfiguration batteryConfiguration))
                        {
                            actuatorFile.BatteryConfiguration = batteryConfiguration;
                        }
                    }
                    else
                    {
                        // Any sub-tag other than BATTERY_CONFIG is passed on with the whole
                        // actuatorFile.
                        ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                    }
                }
                catch (Exception exception)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                            $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exception}"
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no configuration. Otherwise it adds an ACT_BATTERY block to
        /// block.SymelorFile with exactly one BATTERY_CONFIG child.
        /// </summary>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            ActuatorBatteryConfiguration? batteryConfiguration = actuatorFile.BatteryConfiguration;

            if (batteryConfiguration is null)
            { return; }

            SymelorFile symelorFile = block.SymelorFile;

            Block actuatorTag = new Block(TagInfo.InstanceActuator, TagIdentifier);
            symelorFile.AddSubBlock(actuatorTag);

            actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator, "BATTERY_CONFIG", Serialize(batteryConfiguration)));
        }

        internal static byte[] Serialize(ActuatorBatteryConfiguration? batteryConfiguration)
        {
            // The array is 44 bytes, but only bytes 0 to 10 are written and the rest stay zero. A
            // null input returns all 44 zero bytes, which TryDeserialize reads as trigger type 0,
            // no time and all other fields 0.
            byte[] byteArray = new byte[44];
            int offset = 0;

            if (batteryConfiguration is null)
            {
                return byteArray;
            }

            byteArray[offset++] = (byte)batteryConfiguration.LastBatteryTriggerType;
            // With no time, bytes 1 to 4 stay zero. TryDeserialize reads four zero bytes as no
            // time, so any time that encodes to all zeros also reads back as null.
            if (batteryConfiguration.LastBatteryTriggerTime.HasValue)
            {
                batteryConfiguration.LastBatteryTriggerTime.Value.TotalSeconds.ToByteArrayLittleEndian(
                    byteArray, ref offset
                );
            }
            else
            {
                offset += 4;
            }

            byteArray[offset++] = (byte)batteryConfiguration.BatteryConfigurationFlags;
            byteArray[offset++] = batteryConfiguration.TimeCompensationDuration;
            byteArray[offset++] = batteryConfiguration.TimeCompensationFactor;
            byteArray[offset++] = (byte)batteryConfiguration.TemperatureCompensationLimit;
            byteArray[offset++] = batteryConfiguration.NumberOfSamples;
            byteArray[offset++] = batteryConfiguration.SamplingInterval;

            return byteArray;
        }

        /// <summary>
        /// Returns false with a null output for a null or short array instead of throwing. On true,
        /// every field has been read from bytes 0 to 10.
        /// </summary>
        internal static bool TryDeserialize(
            byte[] byteArray, out ActuatorBatteryConfiguration? batteryConfiguration
        )
        {
            batteryConfiguration = null;

            if (byteArray is null)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                        "The byte array to deserialize is null."
                    );
                }
                return false;
            }

            if (byteArray.Length < 11)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                        "The length of the byte array must be at least 11."
                    );
                }
                return false;
            }

            BatteryChangeTrigger lastBatteryTriggerType = (BatteryChangeTrigger)byteArray[0];
            TimeStamp? lastBatteryTriggerTime = default;
            // The time is parsed only when the bytes starting at index 1 are not all zero.
            if (!byteArray.ConsistsOfZeros(1, 4))
            {
                int offset = 1;
                uint totalSeconds = byteArray.ToUInt32LittleEndian(ref offset);
                // A seconds value above TimeStamp.MaxSeconds is dropped. The time stays null, but
                // the rest of the configuration is still built and true is returned.
                if (totalSeconds <= TimeStamp.MaxSeconds)
                {
                    lastBatteryTriggerTime = new TimeStamp(totalSeconds);
                }
            }
            BatteryConfigurationFlags batteryConfigurationFlags = (BatteryConfigurationFlags)byteArray[5];
            byte timeCompensationDuration = byteArray[6];
            byte timeCompensationFactor = byteArray[7];
            // The raw byte is read as signed, so 0xFB becomes -5.
            sbyte temperatureCompensationLimit = (sbyte)byteArray[8];
            byte numberOfSamples = byteArray[9];
            byte samplingInterval = byteArray[10];

            batteryConfiguration = new ActuatorBatteryConfiguration(lastBatteryTriggerType,
                lastBatteryTriggerTime, batteryConfigurationFlags, timeCompensationDuration,
                timeCompensationFactor, temperatureCompensationLimit, numberOfSamples, samplingInterval
            );

            return true;
        }
    }
}

/*
 * Converts an actuator's Bluetooth settings between an ACT_BLUETOOTH block and an
 * ActuatorBluetoothConfiguration. On input, settings can come either as one sub-tag per setting or
 * as a packed BLUETOOTH_BASIC_CONFIGURATION sub-block decoded by Deserialize. ToObject prefers the
 * individual tags and uses the packed form only when none of them was read. ToBlock writes only
 * the individual form: it skips unset settings and always writes the RSSI selection. Deserialize
 * throws on bad input, and ToObject's per-tag catch absorbs that.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorBluetoothConfigurationConverter : IConverter<ActuatorFile>
    {
        public string TagIdentifier => "ACT_BLUETOOTH";
        public int SequenceIndex => 30;

        /// <summary>
        /// Reads one ACT_BLUETOOTH block. Individual tags are written straight into
        /// actuatorFile.BluetoothConfiguration. The packed block is held aside and resolved after
        /// the loop.
        /// </summary>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block or a block with another tag leaves any existing BluetoothConfiguration
            // in place.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            // Any earlier configuration is discarded. After this point the property is never null
            // for a handled block, even if every sub-tag fails.
            actuatorFile.BluetoothConfiguration = new ActuatorBluetoothConfiguration();

            // These two locals carry the packed result and whether any individual tag succeeded
            // into the decision after the loop.
            ActuatorBluetoothConfiguration? deserializedConfiguration = null;
            bool foundValidConfiguration = false;

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "BLUETOOTH_BASIC_CONFIGURATION":
                            // If Deserialize throws, the assignment does not happen, so the value
                            // from any earlier packed tag is kept. If several packed tags succeed,
                            // the last one wins.
                            deserializedConfiguration = Deserialize(subBlock.Data);
                            break;
                        case "BLUETOOTH_SCAN_DURATION":
                            // The flag is set only after the read succeeds. A too-short Data
                            // throws first and does not count as a valid configuration.
                            actuatorFile.BluetoothConfiguration.BluetoothScanDuration = subBlock.Data.ToUInt16LittleEndian();
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_MIN_SCAN_DURATION":
                            actuatorFile.BluetoothConfiguration.BluetoothMinimumScanDuration = subBlock.Data.ToUInt16LittleEndian();
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_MIN_RSSI_FILTERING":
                            // The byte is read as signed, so 0xC4 becomes -60.
                            actuatorFile.BluetoothConfiguration.MinimumRssiForFiltering = (sbyte)subBlock.Data[0];
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_OPTIONAL_FILTERING_FLAGS":
                            actuatorFile.BluetoothConfiguration.OptionalFilteringFlags =
                                (Garlenor.DTO.Enumerations.BluetoothFilteringFlags)subBlock.Data[0];
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_TX_POWER_LEVEL":
                            actuatorFile.BluetoothConfiguration.TxPowerLevel = (sbyte)subBlock.Data[0];
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_COMMUNICATION_TECHNOLOGY_PRIO":
                            actuatorFile.BluetoothConfiguration.CommunicationTechnologyPriority =
                                (Garlenor.DTO.Enumerations.BluetoothCommunicationTechnologyPriority)subBlock.Data[0];
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_ROLE_BITMAP":
                            actuatorFile.BluetoothConfiguration.BluetoothRoleBitmap =
                                (Garlenor.DTO.Enumerations.BluetoothRoleBitmap)subBlock.Data[0];
                            foundValidConfiguration = true;
                            break;
                        case "BLUETOOTH_RSSI_SELECTION":
                            // The RSSI selection does not set foundValidConfiguration. A block
                            // holding only the packed form plus this tag still uses the packed
                            // form, and the selection is then carried over into it.
                            actuatorFile.BluetoothConfiguration.RssiSelection = (BluetoothRssiSelection)subBlock.Data[0];
                            break;
                        default:
                            // Unknown sub-tags are passed on with the whole actuatorFile.
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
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

            // The packed block is used only when no individual tag was read. In that case it
            // replaces the empty object and keeps the RSSI selection read from its own tag.
            if (!(foundValidConfiguration) && deserializedConfiguration is not null)
            {
                deserializedConfiguration.RssiSelection = actuatorFile.BluetoothConfiguration.RssiSelection;
                actuatorFile.BluetoothConfiguration = deserializedConfiguration;
            }
        }

        /// <summary>
        /// Does nothing when BluetoothConfiguration is null. Because the packed form is never
        /// written, reading the output back takes the individual-tag path whenever any nullable
        /// setting was set.
        /// </summary>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            if (actuatorFile.BluetoothConfiguration is null)
            { return; }

            // The new block goes to block.SymelorFile, not under block itself.
            SymelorFile symelorFile = block.SymelorFile;
            ActuatorBluetoothConfiguration configuration = actuatorFile.BluetoothConfiguration;

            Block actuatorTagBlock = new Block(TagInfo.InstanceActuator, "ACT_BLUETOOTH");
            symelorFile.AddSubBlock(actuatorTagBlock);
            if (configuration.BluetoothScanDuration is not null)
            {
                // Two little-endian bytes with no pad, matching ToUInt16LittleEndian in ToObject.
                byte[] bytes = Convert.ToUInt16(
                    configuration.BluetoothScanDuration
                ).ToByteArrayLittleEndian();
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_SCAN_DURATION", bytes));
            }
            if (configuration.BluetoothMinimumScanDuration is not null)
            {
                byte[] bytes = Convert.ToUInt16(
                    configuration.BluetoothMinimumScanDuration
                ).ToByteArrayLittleEndian();
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_MIN_SCAN_DURATION", bytes));
            }
            if (configuration.MinimumRssiForFiltering is not null)
            {
                // The signed value is written as its byte, so -60 becomes 0xC4, followed by a zero
                // pad byte.
                byte[] bytes = new byte[] { (byte)configuration.MinimumRssiForFiltering.Value, 0 };
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_MIN_RSSI_FILTERING", bytes));
            }
            if (configuration.OptionalFilteringFlags is not null)
            {
                // Each enum is written as one byte plus a zero pad, and ToObject reads it back
                // from the first byte only.
                byte[] bytes = new byte[] { Convert.ToByte(configuration.OptionalFilteringFlags), 0 };
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_OPTIONAL_FILTERING_FLAGS", bytes));
            }
            if (configuration.TxPowerLevel is not null)
            {
                byte[] bytes = new byte[] { (byte)configuration.TxPowerLevel.Value, 0 };
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_TX_POWER_LEVEL", bytes));
            }

            if (configuration.CommunicationTechnologyPriority is not null)
            {
                byte[] bytes = new byte[] { Convert.ToByte(configuration.CommunicationTechnologyPriority), 0 };
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_COMMUNICATION_TECHNOLOGY_PRIO", bytes));
            }
            if (configuration.BluetoothRoleBitmap is not null)
            {
                byte[] bytes = new byte[] { Convert.ToByte(configuration.BluetoothRoleBitmap), 0 };
                actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_ROLE_BITMAP", bytes));
            }

            // RSSI selection is not nullable here and is always written, even at its default
            // value.
            actuatorTagBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "BLUETOOTH_RSSI_SELECTION", new byte[]{
                Convert.ToByte(configuration.RssiSelection),
                0
            }));
        }

        /// <summary>
        /// Decodes the packed form. It throws ArgumentNullException for null and ArgumentException
        /// for arrays shorter than 6 bytes. Fields are read in order: a little-endian 16-bit scan
        /// duration, then one byte each for the minimum RSSI (signed), filtering flags, TX power
        /// (signed), technology priority and role bitmap. It does not carry the minimum scan
        /// duration or the RSSI selection.
        /// </summary>
        internal static ActuatorBluetoothConfiguration Deserialize(byte[] byteArray)
        {
            if (byteArray is null)
            {
                throw new ArgumentNullException(nameof(byteArray), "The byte array must not be null.");
            }

            if (byteArray.Length < 6)
            {
                throw new ArgumentException("The length of the byte array must be at least 6.");
            }

            ActuatorBluetoothConfiguration bluetoothConfiguration = new ActuatorBluetoothConfiguration();
            int offset = 0;
            bluetoothConfiguration.BluetoothScanDuration = byteArray.ToUInt16LittleEndian(ref offset);
            bluetoothConfiguration.MinimumRssiForFiltering = (sbyte)byteArray[offset++];
            bluetoothConfiguration.OptionalFilteringFlags = (Garlenor.DTO.Enumerations.BluetoothFilteringFlags)byteArray[offset++];
            bluetoothConfiguration.TxPowerLevel = (sbyte)byteArray[offset++];
            bluetoothConfiguration.CommunicationTechnologyPriority =
                (Garlenor.DTO.Enumerations.BluetoothCommunicationTechnologyPriority)byteArray[offset++];
            bluetoothConfiguration.BluetoothRoleBitmap = (Garlenor.DTO.Enumerations.BluetoothRoleBitmap)byteArray[offset];

            return bluetoothConfiguration;
        }
    }
}

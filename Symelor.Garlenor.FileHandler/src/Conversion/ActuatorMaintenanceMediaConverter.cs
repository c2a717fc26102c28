/*
 * Reads and writes the cabinet lock's maintenance media list, stored as the MAINTENANCE_USER
 * sub-block of an ACT_MAINTENANCE_USER block. The payload is a packed array of 13-byte records.
 * ToObject walks it with TryDeserialize and ToBlock fills it with Serialize, two static helpers
 * that share a cursor and move it forward one record per call. ToObject always assigns a
 * CabinetLock to the file, reusing an existing one, while ToBlock writes nothing when CabinetLock
 * is null and at most 20 records otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using System.Diagnostics.CodeAnalysis;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// Represent the class that converts garlenor tag of type ActuatorMaintenanceMedia.
    /// </summary>
    internal class ActuatorMaintenanceMediaConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// Record layout: type byte at 0, UID in bytes 1 to 10, flag byte at 11 (0x80 for
        /// Bluetooth, 0x40 when the close function is off), and 0xFF at 12.
        /// </summary>
        private const int SizeOfServiceMediaEntry = 13;

        /// <summary>
        /// Gets the GARLENOR tag identifier of the block that is converted into an object of type ActuatorMaintenanceMedia.
        /// </summary>
        public string TagIdentifier => "ACT_MAINTENANCE_USER";


        /// <summary>
        /// Gets the sequence index of the converted object in a GARLENOR hierarchy. 
        /// Much of its importance lies in the fact that when converting an object into a block, 
        /// it forces an ordering among sub blocks when added to their corresponding parent blocks.
        /// </summary>
        public int SequenceIndex
        {
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// Converts a garlenor block into a DTO object including any nested sub blocks.
        /// </summary>
        /// <param name="block">The garlenor block that should be converted. This can be a composite block as well.</param>
        /// <param name="actuatorFile">The DTO that represents the garlenor block after conversion.</param>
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

            // An existing CabinetLock is reused so its other fields are kept; it is written back
            // after the loop even when no MAINTENANCE_USER sub-block was found.
            var cabinetLock = actuatorFile.CabinetLock ?? new ActuatorCabinetLock();

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "MAINTENANCE_USER":
                            // Each MAINTENANCE_USER sub-block starts a new list, so only the last
                            // one in the block is kept.
                            cabinetLock.MaintenanceMedias = new List<ActuatorMaintenanceMedia>();

                            byte[] byteArray = subBlock.Data;
                            // A payload shorter than one record leaves the list empty.
                            if (byteArray == null || byteArray.Length < SizeOfServiceMediaEntry)
                            {
                                break;
                            }

                            var byteArrayLength = byteArray.Length;
                            var index = 0;
                            // Every TryDeserialize return moves index on by 13, so the loop always
                            // advances. Example: 14 bytes (one record plus ToBlock's padding byte)
                            // read the record at 0, then 13 + 12 > 14 ends the loop; 26 bytes read
                            // records at 0 and 13.
                            while (index + (SizeOfServiceMediaEntry - 1) <= byteArrayLength)
                            {
                                // Empty, unknown-type or unparsable records return false and are
                                // skipped.
                                if (TryDeserialize(byteArray, ref index, out var maintenance))
                                {
                                    cabinetLock.MaintenanceMedias.Add(maintenance);
                                }
                            }
                            break;
                        default:
                            // Any other sub-block is handed to the extension-tag converter.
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

            actuatorFile.CabinetLock = cabinetLock;
        }


        /// <summary>
        /// Converts a DTO object into a GARLENOR block including any nested sub blocks.
        /// </summary>
        /// <param name="actuatorFile">The DTO that should be converted.</param>
        /// <param name="block">Parent Block for Result</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Using the same Block CurrentAccessMedium.")]
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            var actCabinetLockInformation = actuatorFile.CabinetLock;

            // Without a CabinetLock no block is written; with a null or empty media list the
            // blocks are still written, with an empty MAINTENANCE_USER payload.
            if (null == actCabinetLockInformation)
            {
                return;
            }

            var symelorFile = block.SymelorFile;

            Block subBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
            symelorFile.AddSubBlock(subBlock);

            var maintenanceMediasCount = null == actCabinetLockInformation.MaintenanceMedias ? 0 : actCabinetLockInformation.MaintenanceMedias.Count;
            // Capped at 20 records and padded to an even length: 5 medias give 65 + 1 = 66 bytes,
            // 20 or more give 260 bytes with no padding.
            var byteArrayLength = Math.Min(20, maintenanceMediasCount) * SizeOfServiceMediaEntry;
            var paddingLength = byteArrayLength % 2;
            var array = new byte[byteArrayLength + paddingLength];
            var index = 0;

            if (actCabinetLockInformation.MaintenanceMedias != null)
            {
                var count = 0;
                foreach (ActuatorMaintenanceMedia maintenanceMedia in actCabinetLockInformation.MaintenanceMedias)
                {
                    count++;
                    // The 21st media triggers the error log and ends the loop before it is
                    // serialized, so at most 20 records go into the buffer sized for them.
                    if (count > 20)
                    {
                        var message = "CabinetLock supports only 20 service medias! Total service medias: " + actCabinetLockInformation.MaintenanceMedias.Count;
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Error, message);
                        }
                        break;
                    }

                    Serialize(maintenanceMedia, array, ref index);
                }
            }

            Block blockCurrentAccess = new Block(TagInfo.InstanceActuator)
            {
                TagValue = TagInfo.InstanceActuator["MAINTENANCE_USER"].TagValue,
                Data = array
            };
            subBlock.AddSubBlock(blockCurrentAccess);
        }

        /// <summary>
        /// Writes one record at index and leaves index 13 bytes further on; throws when the array
        /// is null or fewer than 13 bytes remain after index.
        /// </summary>
        internal static void Serialize(ActuatorMaintenanceMedia serviceMedia, byte[] byteArray, ref int index)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException("byteArray", "The byte array must not be null.");
            }

            if (byteArray.Length - index < SizeOfServiceMediaEntry)
            {
                throw new ArgumentException(string.Format("The length of the byte array must be at least {0} and the index must be less than the length - {0}.", SizeOfServiceMediaEntry));
            }

            // set TypeInfo
            byteArray[index] = ActuatorUserMediaConverter.GetTypeInfoByte(serviceMedia.UidType);
            index = index + 1;

            // serialize the Uid
            serviceMedia.Uid.Serialize(byteArray, ref index);

            // Set always active flag in case of a Bluetooth UID
            if ((serviceMedia.UidType == UidType.BluetoothUid))
            {
                // The flag byte is assigned only for Bluetooth UIDs; otherwise its current value
                // is kept, so ToBlock's newly allocated zero buffer yields 0x00 or 0x40. Example:
                // a Bluetooth media with the close function off gets 0xC0.
                byteArray[index] = 0x80;
            }

            // Set Bit 6 for 'Always Active'
            if (!serviceMedia.IsCloseFunctionActivated)
            {
                // Bit 0x40 means the close function is not activated; TryDeserialize reads it back
                // inverted the same way.
                byteArray[index] |= 0x40;
            }

            index = index + 1;
            // Every record ends with 0xFF; TryDeserialize does not check this byte.
            byteArray[index] = 0xFF;
            index = index + 1;
        }

        /// <summary>
        /// Decodes the record at index into serviceMedia and returns true, or returns false with
        /// serviceMedia null. On every non-throwing path index ends 13 bytes further on; the null
        /// and length checks throw without moving it.
        /// </summary>
        internal static bool TryDeserialize(byte[] byteArray, ref int index, [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")] out ActuatorMaintenanceMedia serviceMedia)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException("byteArray", "The byte array must not be null.");
            }

            if (byteArray.Length - index < SizeOfServiceMediaEntry)
            {
                throw new ArgumentException(string.Format("The length of the byte array must be at least {0} and the index must be less than the length - {0}.", SizeOfServiceMediaEntry));
            }

            serviceMedia = null;

            bool consistsOfEmptyBytes = true;
            // A record of 13 zero bytes counts as an empty slot and is skipped without logging.
            for (int i = 0; i < SizeOfServiceMediaEntry; i++)
            {
                if (byteArray[i + index] != 0)
                {
                    consistsOfEmptyBytes = false;
                    break;
                }
            }

            if (consistsOfEmptyBytes)
            {
                index += SizeOfServiceMediaEntry;
                return false;
            }

            try
            {
                // The flag byte is read first because its 0x80 bit is passed to TryGetTypeInfo
                // along with the type byte.
                var typeInfo = byteArray[index + 11];
                UidType uidType;
                // read TypeInfo byte
                if (!ActuatorUserMediaConverter.TryGetTypeInfo(byteArray[index], (typeInfo & 0x80) != 0, out uidType))
                {
                    var message = string.Format("Unsupported UidType enum value. Value: {0}", byteArray[index]);
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Error, message);
                    }

                    index += SizeOfServiceMediaEntry;
                    return false;
                }

                // get close function flag
                bool closeFunction = (typeInfo & 0x40) == 0;

                // temp index
                int uidIndex = index + 1;

                // The UID is parsed from a copy of the cursor so that index moves by exactly 13
                // whatever the UID parser consumes; a failed UID parse drops the record without
                // logging.
                if (!ConversionExtensions.TryDeserialize(byteArray, ref uidIndex, out UID uid))
                {
                    index += SizeOfServiceMediaEntry;
                    return false;
                }

                serviceMedia = new ActuatorMaintenanceMedia()
                {
                    Uid = uid,
                    UidType = uidType,
                    IsCloseFunctionActivated = closeFunction
                };
                index += SizeOfServiceMediaEntry;
                return true;
            }

            catch (Exception ex)
            {
                // Any exception while decoding is logged and becomes a skipped record instead of
                // ending the caller's loop.
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                index += SizeOfServiceMediaEntry;
                return false;
            }
        }
    }
}

/*
 * Converts a locker assignment record to and from a byte block. Serialize writes a 0x01 marker and
 * the structure flags, then the locker numbers with their bytes reversed. Maintenance data and a
 * function addon follow when their flags are set. TryDeserialize walks the same layout from byte
 * 2: it takes the locker count from the LockerAmount flags and the optional parts from the other
 * flags. It reports InvalidDataStructure when the array is shorter than the flags require.
 * Deserialize wraps it and returns null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock
{
    /// <summary>
    /// Locker assignment block: a marker byte, a structure byte, then 4-byte locker numbers, and
    /// optionally maintenance data and a function addon.
    /// </summary>
    [Serializable]
    public class LockerLock
    {
        #region Variables

        /// <summary>
        /// Every locker number in the block takes this many bytes, including the one inside the
        /// maintenance record.
        /// </summary>
        private const byte LOCKER_NUMBER_LENGTH = 4;
        /// <summary>
        /// Flags that decide which optional parts the block holds and, when reading, how many
        /// lockers it holds.
        /// </summary>
        private StructureInformation _StructureInformation;

        private List<LockerNumber> _LockerNumbers;
        /// <summary>
        /// Written or read only when the MaintenanceInformation flag is set. Otherwise it keeps its
        /// default value.
        /// </summary>
        private KeyValuePair<LockerNumber, MaintenanceReason> _Maintenance;
        /// <summary>
        /// Written or read only when the FunctionAddon flag is set.
        /// </summary>
        private FunctionAddon _FunctionAddon;
        #endregion

        #region Properties

        public StructureInformation StructureInformation
        {
            get { return _StructureInformation; }
            set { _StructureInformation = value; }
        }

        public List<LockerNumber> LockerNumbers
        {
            get { return _LockerNumbers; }
            set { _LockerNumbers = value; }
        }

        public KeyValuePair<LockerNumber, MaintenanceReason> Maintenance
        {
            get { return _Maintenance; }
            set { _Maintenance = value; }
        }

        public FunctionAddon FunctionAddon
        {
            get { return _FunctionAddon; }
            set { _FunctionAddon = value; }
        }

        #endregion


        #region Methods

        public byte[] Serialize()
        {
            return Serialize(0);
        }

        /// <summary>
        /// A length larger than the computed size pads the result with zeros, while a smaller one
        /// is ignored. Without lockers, one 4-byte placeholder is still written.
        /// </summary>
        public byte[] Serialize(int length)
        {
            byte[] byteArray;

            bool maintenanceInformation = (StructureInformation & StructureInformation.MaintenanceInformation) != 0;
            bool functionAddon = (StructureInformation & StructureInformation.FunctionAddon) != 0;
            // The size comes from the list count, while TryDeserialize takes the count from the
            // LockerAmount flags, so the two must agree for a block to read back the same.
            int nrOfLocker = 0;
            if (this.LockerNumbers != null)
                nrOfLocker = this.LockerNumbers.Count;

            // Two header bytes, four per locker, five for maintenance (locker number plus reason)
            // and one for the addon. For example, two lockers with both options give 2 + 8 + 5 + 1
            // = 16 bytes.
            int totalLength = 2 + nrOfLocker * LOCKER_NUMBER_LENGTH + (maintenanceInformation ? 5 : 0) + (functionAddon ? 1 : 0);
            // With no lockers the size still reserves one 4-byte slot, so the smallest block is 6
            // bytes.
            if (nrOfLocker == 0)
                totalLength += LOCKER_NUMBER_LENGTH;

            if (length > totalLength)
                totalLength = length;

            byteArray = new byte[totalLength];
            // Byte 0 is a fixed marker, and TryDeserialize does not check it.
            byteArray[0] = 0x01;
            byteArray[1] = (byte)StructureInformation;

            // An empty structure byte becomes 1 when no lockers exist, so the block is never all
            // flags clear.
            if ((byteArray[1] == 0) && (nrOfLocker == 0))
                byteArray[1] = 0x01;

            if (nrOfLocker == 0)
            {
                // uint.MaxValue, with all bytes 0xFF, fills the placeholder slot.
                byte[] lockerByteArray = uint.MaxValue.ToByteArrayBigEndian();
                Array.Reverse(lockerByteArray);
                Array.Copy(lockerByteArray, 0, byteArray, 2, LOCKER_NUMBER_LENGTH);
            }
            for (int i = 0; i < nrOfLocker; i++)
            {
                // Reversed in a copy, so the locker number itself keeps its byte order.
                byte[] lockerByteArray = (byte[])this.LockerNumbers[i].Value.Clone();
                Array.Reverse(lockerByteArray);
                Array.Copy(lockerByteArray, 0, byteArray, 2 + i * LOCKER_NUMBER_LENGTH, LOCKER_NUMBER_LENGTH);
            }

            // Maintenance data follows the real lockers, not the placeholder slot.
            int index = (nrOfLocker * LOCKER_NUMBER_LENGTH) + 2;
            if (maintenanceInformation)
            {
                // The maintenance locker number is reversed in a copy, the same way as the locker
                // numbers, and the reason follows it as one byte.
                byte[] maintenanceByteArray = (byte[])this.Maintenance.Key.Value.Clone();
                Array.Reverse(maintenanceByteArray);
                Array.Copy(maintenanceByteArray, 0, byteArray, index, LOCKER_NUMBER_LENGTH);
                byteArray[index + LOCKER_NUMBER_LENGTH] = (byte)this.Maintenance.Value;
            }

            // The addon goes after the maintenance record when one is present, and otherwise
            // straight after the lockers.
            if (functionAddon)
                byteArray[index + (maintenanceInformation ? LOCKER_NUMBER_LENGTH + 1 : 0)] = (byte)this.FunctionAddon;

            return byteArray;
        }

        /// <summary>
        /// The status is discarded, so callers that need the reason should call TryDeserialize
        /// instead.
        /// </summary>
        public static LockerLock Deserialize(byte[] byteArray)
        {
            LockerLock lockerLock;
            DeserializeInfo result = TryDeserialize(byteArray, out lockerLock);
            return (result == DeserializeInfo.OK ? lockerLock : null);
        }

        /// <summary>
        /// The locker count comes from the LockerAmount flags, with the highest matching one
        /// checked first.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out LockerLock lockerLock)
        {
            // Set first so the out value is null on the first failure. Later failures return a
            // partly filled object.
            lockerLock = null;

            // Two bytes are enough when the flags announce no lockers and no options.
            if ((byteArray == null) || (byteArray.Length < 2))
                return DeserializeInfo.InvalidDataStructure;

            lockerLock = new LockerLock();
            // Byte 0 is skipped, and everything after it is located from this structure byte.
            lockerLock.StructureInformation = (StructureInformation)byteArray[1];

            // --------------------------------------------------------------------------------------------------
            // Reading locker numbers
            bool maintenanceInformation = ((lockerLock.StructureInformation & StructureInformation.MaintenanceInformation) != 0);
            bool functionAddon = ((lockerLock.StructureInformation & StructureInformation.FunctionAddon) != 0);

            int nrOfLocker = 0;
            // Each test needs every bit of that LockerAmount value. Without any match the count
            // stays 0, and maintenance data is then read from byte 2.
            if ((lockerLock.StructureInformation & StructureInformation.LockerAmount4) == StructureInformation.LockerAmount4 )
                nrOfLocker = 4;
            else if ((lockerLock.StructureInformation & StructureInformation.LockerAmount3) == StructureInformation.LockerAmount3)
                nrOfLocker = 3;
            else if ((lockerLock.StructureInformation & StructureInformation.LockerAmount2) == StructureInformation.LockerAmount2)
                nrOfLocker = 2;
            else if ((lockerLock.StructureInformation & StructureInformation.LockerAmount1) == StructureInformation.LockerAmount1)
                nrOfLocker = 1;

            int index = 2;
            if (nrOfLocker > 0)
            {
                lockerLock.LockerNumbers = new List<LockerNumber>();
                // The length is checked for all lockers at once, before any of them is copied.
                if (byteArray.Length < (LOCKER_NUMBER_LENGTH * nrOfLocker + index))
                    return DeserializeInfo.InvalidDataStructure;

                for (int i = 0; i < nrOfLocker; i++)
                {
                    byte[] lockerByteArray = new byte[LOCKER_NUMBER_LENGTH];
                    Array.Copy(byteArray, index + i * LOCKER_NUMBER_LENGTH, lockerByteArray, 0, LOCKER_NUMBER_LENGTH);
                    // Reverse the bytes for Little Endian
                    Array.Reverse(lockerByteArray);
                    // Reversing again undoes the reversal done by Serialize, so the value has the
                    // byte order Serialize started from.
                    lockerLock.LockerNumbers.Add(new LockerNumber(lockerByteArray, false));
                }
                // index now points just past the lockers, where the maintenance record starts.
                index += (lockerLock.LockerNumbers.Count * LOCKER_NUMBER_LENGTH);
            }
            // --------------------------------------------------------------------------------------------------
            // Reading maintenance information
            if (maintenanceInformation && functionAddon && (byteArray.Length < (LOCKER_NUMBER_LENGTH * nrOfLocker) + 2 + LOCKER_NUMBER_LENGTH +1+1))
                return DeserializeInfo.InvalidDataStructure;

            if (maintenanceInformation)
            {
                // Five bytes must follow the lockers: four for the locker number and one for the
                // reason.
                if (byteArray.Length < (LOCKER_NUMBER_LENGTH * nrOfLocker) + 2 + LOCKER_NUMBER_LENGTH + 1)
                    return DeserializeInfo.InvalidDataStructure;

                byte[] maintenanceByteArray = new byte[LOCKER_NUMBER_LENGTH];
                Array.Copy(byteArray, index, maintenanceByteArray, 0, LOCKER_NUMBER_LENGTH);
                // Reverse the bytes for Little Endian
                Array.Reverse(maintenanceByteArray);
                LockerNumber lockerNumber = new LockerNumber(maintenanceByteArray, false);
                MaintenanceReason maintenanceReason = (MaintenanceReason)byteArray[index + LOCKER_NUMBER_LENGTH];
                lockerLock.Maintenance = new KeyValuePair<LockerNumber, MaintenanceReason>(lockerNumber, maintenanceReason);
                // Advancing past the record leaves index on the addon byte.
                index += LOCKER_NUMBER_LENGTH + 1;
            }

            // --------------------------------------------------------------------------------------------------
            // Reading function addon
            if (functionAddon)
            {
                // The addon is read at index, after any maintenance data.
                if (byteArray.Length < (LOCKER_NUMBER_LENGTH * nrOfLocker) + 2 + 1)
                    return DeserializeInfo.InvalidDataStructure;
                lockerLock.FunctionAddon = (FunctionAddon)byteArray[index];
            }

            // Parts whose flags are clear keep their defaults, and LockerNumbers stays null when
            // the count is 0.
            return DeserializeInfo.OK;
        }

        #endregion
    }

}

/*
 * Encodes and decodes locker numbers in 8-byte blocks. A header block holds type byte 2 and a lock
 * count of 1 to 4; after it, each locker gets a block with its number in little-endian order, a
 * CRC byte over the number and three zero bytes. Serialize builds this layout from LockerNumbers.
 * TryDeserialize checks the header and length, then reads each locker and marks those whose CRC
 * fails. Deserialize wraps TryDeserialize and still returns the object when a CRC fails. The Type
 * and NoOfLocks setters reject values outside the format.
 */
using System;
using System.Collections.Generic;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.Exceptions;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection
{
    [Serializable]
    public class FreeSelection
    {
        /// <summary>
        /// The only type byte the format accepts; both the Type setter and TryDeserialize reject
        /// any other.
        /// </summary>
        private const byte TYPE = 2;
        private const byte NO_OF_LOCKS = 1;
        /// <summary>
        /// The header and each locker entry occupy one block of this many bytes.
        /// </summary>
        private const byte LOCKER_BLOCK_LENGTH = 8;

        protected byte _Type;
        protected byte _NoOfLocks;

        public virtual byte Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (value != TYPE)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _Type = value;
            }
        }

        /// <summary>
        /// Limited to 1 to 4, the same range TryDeserialize accepts for the header byte. Serialize
        /// does not read this property and writes the count from LockerNumbers instead.
        /// </summary>
        public virtual byte NoOfLocks 
        {
            get
            {
                return _NoOfLocks;
            }
            set
            {
                if (value < 1 || value > 4)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _NoOfLocks = value;
            }
        }
        public List<LockerNumber> LockerNumbers { get; set; }

        public FreeSelection()
        {
            Type = TYPE;
            NoOfLocks = NO_OF_LOCKS;
            LockerNumbers = new List<LockerNumber>();
        }

        public byte[] Serialize()
        {
            return Serialize(0);
        }

        /// <summary>
        /// Size is one header block plus one block per locker, so 2 lockers give 24 bytes. A larger
        /// requested length pads with zeros, and a smaller one is ignored.
        /// </summary>
        public byte[] Serialize(int length)
        {
            byte[] lockerNumbersByteArray;
            int numberOfLockers = 0;
            if (LockerNumbers != null)
            {
                numberOfLockers = LockerNumbers.Count;
            }
            // The header's lock count holds 1 to 4 locker blocks.
            if (numberOfLockers > 4)
            {
                throw new SizeExceededException("The maximum number of 4 lockers has exceeded!");
            }
            int realLength = (1 + numberOfLockers) * LOCKER_BLOCK_LENGTH;

            // With no lockers the header still states one lock and an all-zero block follows,
            // giving 16 bytes. TryDeserialize reads this back as one locker numbered 0.
            if (numberOfLockers == 0)
            {
                realLength += LOCKER_BLOCK_LENGTH;
            }
            if (length > realLength)
            {
                realLength = length;
            }
            lockerNumbersByteArray = new byte[realLength];
            lockerNumbersByteArray[0] = Type;
            // Bytes 2 to 7 of the header block stay zero. The lock count is the number of locker
            // blocks written; the empty block written for no lockers counts as one.
            lockerNumbersByteArray[1] = (byte)Math.Max(numberOfLockers, 1);

            int index = LOCKER_BLOCK_LENGTH;
            // Each locker block starts at index. After the number, the CRC byte and three zero
            // bytes move index to the next 8-byte boundary, for example from 8 to 16.
            foreach (LockerNumber lockerNumber in LockerNumbers ?? new List<LockerNumber>())
            {
                //locker number
                lockerNumber.Number.ToByteArrayLittleEndian(lockerNumbersByteArray, ref index);
                //crc
                byte crc = Crc.CreateCrc(lockerNumber.Number.ToByteArrayLittleEndian());
                lockerNumbersByteArray[index++] = crc;
                //termination byte
                lockerNumbersByteArray[index++] = 0;
                lockerNumbersByteArray[index++] = 0;
                lockerNumbersByteArray[index++] = 0;
            }

            return lockerNumbersByteArray;
        }

        /// <summary>
        /// Only OK and WrongCrc return the object, so callers must check LockerNumber.IsValid;
        /// every other result gives null.
        /// </summary>
        public static FreeSelection Deserialize(byte[] byteArray)
        {
            FreeSelection freeSelection;
            DeserializeInfo deserializeInfo = TryDeserialize(byteArray, out freeSelection);
            if (deserializeInfo == DeserializeInfo.OK || deserializeInfo == DeserializeInfo.WrongCrc)
            {
                return freeSelection;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads NoOfLocks blocks that start at offset 8, so the array must hold (NoOfLocks + 1) *
        /// 8 bytes or InvalidDataStructure is returned.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out FreeSelection freeSelection)
        {
            freeSelection = null;
            
            if (byteArray == null || byteArray.Length < 2)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            if (byteArray[0] != TYPE)
            {
                return DeserializeInfo.UnknownEnumValue;
            }

            if (byteArray[1] < 1 || byteArray[1] > 4)
            {
                return DeserializeInfo.UnknownEnumValue;
            }

            // For example, a count of 3 needs at least 32 bytes; extra bytes are ignored.
            if (byteArray.Length < (byteArray[1] + 1) * LOCKER_BLOCK_LENGTH)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            
            freeSelection = new FreeSelection();
            // Set through the properties, which accept these bytes because they passed the checks
            // above.
            freeSelection.Type = byteArray[0];
            freeSelection.NoOfLocks = byteArray[1];
            int index = LOCKER_BLOCK_LENGTH;
            // Stays OK unless a block fails its CRC; once it becomes WrongCrc it is never reset,
            // and the remaining blocks are still read.
            var lockerResult = DeserializeInfo.OK;
            freeSelection.LockerNumbers = new List<LockerNumber>();
            for (int i = 0; i < freeSelection.NoOfLocks; i++)
            {
                var crcArray = new byte[4];
                Array.Copy(byteArray, (i + 1) * LOCKER_BLOCK_LENGTH, crcArray, 0, crcArray.Length);
                // The CRC byte sits at offset 4 of the block, after the four number bytes it
                // covers; block i+1 starts at (i+1)*8, so the first locker's CRC is at byte 12.
                if (Crc.CheckCrc(byteArray[((i + 1) * LOCKER_BLOCK_LENGTH) + 4], crcArray))
                {
                    freeSelection.LockerNumbers.Add(new LockerNumber(byteArray.ToUInt32LittleEndian(ref index), true ));
                }
                else
                {
                    freeSelection.LockerNumbers.Add(new LockerNumber(byteArray.ToUInt32LittleEndian(ref index), false));
                    lockerResult = DeserializeInfo.WrongCrc;
                }
                // Skips the CRC byte and the three padding bytes: after the number at 8 to 11 is
                // read, index moves from 12 to 16.
                index += LOCKER_BLOCK_LENGTH - 4;
            }

            return lockerResult;
        }

        /// <summary>
        /// One header line, then one line per locker, each ending in a newline.
        /// </summary>
        public override string ToString()
        {
            string result = string.Format("Type: {0}; NumberOfLocks: {1}", Type, NoOfLocks);
            result += System.Environment.NewLine;

            foreach (LockerNumber lockerNumber in LockerNumbers)
            {
                result += lockerNumber.ToString();
                result += System.Environment.NewLine;
            }
            
            return result;
        }
    }
}

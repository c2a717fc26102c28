namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Symelor.Garlenor.Common.Misc;
    using Symelor.Garlenor.DTO.Enumerations;

    /// <summary>
    /// Stores the group rights of a CardLinkAccess instance.
    /// </summary>
    [Serializable]
    public class GroupRightCollection : IEnumerable
    {
        /// <summary>
        /// Stores the collection of GroupRights structures.
        /// </summary>
        private List<GroupRight> _GroupRights;

        /// <summary>
        /// Gets the collection of GroupRights structures.
        /// </summary>
        private List<GroupRight> GroupRights
        {
            get
            {
                return _GroupRights;
            }
        }

        /// <summary>
        /// Gets the number of items in the structure.
        /// </summary>
        public int Count
        {
            get
            {
                return this.GroupRights.Count;
            }
        }

        /// <summary>
        /// Gets a specific GroupRight structure at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>A GroupRight structure.</returns>
        public GroupRight this[int index]
        {
            get
            {
                return this.GroupRights[index];
            }
        }

        /// <summary>
        /// Initializes a new instance of the GroupRightCollection class.
        /// </summary>
        public GroupRightCollection()
        {
            _GroupRights = new List<GroupRight>();
        }

        /// <summary>
        /// Defines the method that is required to support enumerating in a client class.
        /// </summary>
        /// <returns>An IEnumerator that specifies the collection to enumerate.</returns>
        public IEnumerator GetEnumerator()
        {
            return this.GroupRights.GetEnumerator();
        }

        /// <summary>
        /// Adds a group right.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(GroupRight item)
        {
            this.GroupRights.Add(item);
        }

        /// <summary>
        /// Sorts the GroupRights structure.
        /// </summary>
        internal void Sort()
        {
            this.GroupRights.Sort(new GroupRightComparer(System.ComponentModel.ListSortDirection.Ascending));
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>The byte array representation of the object.</returns>
        public byte[] Serialize()
        {
            if (this.Count == 0)
            {
                return new byte[0];
            }

            // Because group numbers are unique and limited to 0 to 511, the bitmap can hold at
            // most 512 entries.
            if (this.Count > 512)
            {
                throw new ApplicationException("At least one and not more than 512 group rights must be provided to serialize!");
            }

            byte[] returnValue = new byte[64];

            foreach (GroupRight right in this)
            {
                // Group number n sets bit n mod 8 of byte n / 8. Example: group 10 sets 0x04 in
                // byte 1.
                int index = right.GroupNumber / 8;

                switch (right.GroupNumber - (index * 8))
                {
                    case 0:
                        returnValue[index] |= (byte)0x1;
                        break;

                    case 1:
                        returnValue[index] |= (byte)0x2;
                        break;

                    case 2:
                        returnValue[index] |= (byte)0x4;
                        break;

                    case 3:
                        returnValue[index] |= (byte)0x8;
                        break;

                    case 4:
                        returnValue[index] |= (byte)0x10;
                        break;

                    case 5:
                        returnValue[index] |= (byte)0x20;
                        break;

                    case 6:
                        returnValue[index] |= (byte)0x40;
                        break;

                    case 7:
                        returnValue[index] |= (byte)0x80;
                        break;

                    default:
                        break;
                }
            }

            // crc is the first byte
            // find correct sequence length
            int correctSequence = 0;

            // Trailing zero bytes are dropped; only bytes up to the last one holding a bit are
            // kept.
            for (int i = 0; i < returnValue.Length; i++)
            {
                if (returnValue[i] > 0x0)
                {
                    correctSequence = i + 1;
                }
            }

            if (correctSequence > 0)
            {
                byte[] corrected = new byte[correctSequence];

                for (int i = 0; i < correctSequence; i++)
                {
                    corrected[i] = returnValue[i];
                }

                byte[] crcPlusGroupRights = new byte[correctSequence + 1];
                // The CRC over the trimmed bitmap is placed before it, so the result is 1 +
                // trimmed length bytes.
                crcPlusGroupRights[0] = Crc.CreateCrc(corrected);
                corrected.CopyTo(crcPlusGroupRights, 1);

                return crcPlusGroupRights;
            }

            return new byte[0];
        }

        /// <summary>
        /// Tries to deserialize the specified byte array representation.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="result">The result.</param>
        /// <returns>A DeserializeInfo value.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out GroupRightCollection result)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                result = new GroupRightCollection();
                return DeserializeInfo.OK;
            }

            // A non-empty array needs a CRC and at least one bitmap byte, and at most 64 bitmap
            // bytes plus the CRC.
            if (byteArray.Length < 2 || byteArray.Length > 65)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            byte[] data = new byte[byteArray.Length - 1];
            Array.Copy(byteArray, 1, data, 0, data.Length);

            // The CRC in byte 0 covers only the bitmap bytes that follow it.
            if (!Crc.CheckCrc(byteArray[0], data))
            {
                result = null;
                return DeserializeInfo.WrongCrc;
            }

            int index = 0;
            GroupRightCollection returnValue = new GroupRightCollection();

            // Each byte maps back to eight groups from index * 8 upward, the reverse of Serialize,
            // yielding ascending order.
            foreach (byte b in data)
            {
                if ((b & 0x01) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8)));
                }

                if ((b & 0x02) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 1));
                }

                if ((b & 0x04) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 2));
                }

                if ((b & 0x08) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 3));
                }

                if ((b & 0x10) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 4));
                }

                if ((b & 0x20) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 5));
                }

                if ((b & 0x40) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 6));
                }

                if ((b & 0x80) != 0)
                {
                    returnValue.Add(new GroupRight((index * 8) + 7));
                }

                index++;
            }

            result = returnValue;
            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Overridden. Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("Count = {0}", this.GroupRights.Count);
        }
    }
}

using System;
using System.Linq;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Service block to manipulate the door/group of the media.
    /// </summary>
    /// <remarks>
    /// Timeprofile and group/door number only valid for shared access, not for doors.
    /// </remarks>
    [Serializable]
    public class ServiceBlockBoxLock : ServiceBlock
    {
        #region Fields

        #endregion

        #region Properties / Indexer

        /// <summary>
        /// Returns the corresponding Service-Function for this service block.
        /// </summary>
        public override ServiceFunction ServiceFunction
        {
            get { return ServiceFunction.BoxLock; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can open the lock.
        /// </summary>
        /// <remarks>True if this instance can open; otherwise, false.</remarks>
        public bool CanOpen
        {
            get; private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can close the lock.
        /// </summary>
        /// <remarks>True if this instance can close; otherwise, false.</remarks>
        public bool CanClose
        {
            get; private set;
        }

        /// <summary>
        /// Gets the time profile number.
        /// </summary>
        public int TimeProfileNumber { get; private set; }

        /// <summary>
        /// Gets the group or door number.
        /// </summary>
        public ushort? GroupOrDoorNumber { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialized a new instance of the <see cref="ServiceBlockBoxLock" /> class.
        /// </summary>
        /// <param name="canOpen">if set to <c>true</c> [can open].</param>
        /// <param name="canClose">if set to <c>true</c> [can close].</param>
        /// <param name="timeProfileNumber">The time profile number.</param>
        /// <param name="groupOrDoorNumber">The group or door number.</param>
        public ServiceBlockBoxLock(bool canOpen, bool canClose, int timeProfileNumber, ushort? groupOrDoorNumber)
        {
            this.CanOpen = canOpen;
            this.CanClose = canClose;
            this.TimeProfileNumber = timeProfileNumber;
            this.GroupOrDoorNumber = groupOrDoorNumber;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Serializes the service block.
        /// </summary>
        /// <param name="dataStructureType">Type of the data structure according to the card type</param>
        /// <returns></returns>
        /// <remarks>Not depended to the given dataStructureType.</remarks>
        public override byte[] Serialize(DataStructureType dataStructureType)
        {
            // The block is always 5 bytes: length, function code, a flags byte, and a big-endian
            // group or door number. The last two bytes stay zero when there is no number.
            var byteArray = new byte[5];
            byteArray[0] = Convert.ToByte(byteArray.Length);

            // function code
            byteArray[1] = 0x1;
            // Bits 0-3 of the flags byte hold the time profile, and only the low nibble is kept,
            // so 17 is written as 1. Bit 4 means open, bit 5 means close, and bit 6 means a group
            // or door number follows.
            byteArray[2] = Convert.ToByte(this.TimeProfileNumber & 0xF);
            if (this.CanOpen)
            {
                byteArray[2] = (Byte) (byteArray[2] | 0x10);
            }
            if (this.CanClose)
            {
                byteArray[2] = (Byte)(byteArray[2] | 0x20);
            }
            if (this.GroupOrDoorNumber.HasValue)
            {
                byteArray[2] = (Byte)(byteArray[2] | 0x40);
                var byteOffset = 3;
                this.GroupOrDoorNumber.Value.ToByteArrayBigEndian(byteArray, ref byteOffset);    //Set to BigEndian
            }
            return byteArray;
        }

        /// <summary>
        /// Tries the deserialize object from the given byte array according to the service function code.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <param name="dataStructureType">Type of the data structure according to the card type</param>
        /// <param name="result">The deserialized object</param>
        /// <returns>True if service block could be deserialized; otherwise false is returned.</returns>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, DataStructureType dataStructureType, out ServiceBlock result)
        {
            if (byteArray == null || byteArray.Length < 5)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }
            // Only a minimum is enforced on the length byte. Values above 5 are accepted, and only
            // the first five bytes are read.
            if (byteArray[0] < 5 || byteArray[1] != 0x1)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            var timeProfileNumber = (byteArray[2] & 0x0F);
            var canOpen = ((byteArray[2] & 0x10) != 0);
            var canClose = ((byteArray[2] & 0x20) != 0);
            ushort? groupOrDoorNumber = null;
            // Without bit 6 the number decodes as null, whatever bytes 3 and 4 contain.
            if ((byteArray[2] & 0x40) != 0)
            {
                var byteOffset = 3;
                groupOrDoorNumber = byteArray.ToUInt16BigEndian(ref byteOffset);    //Set to BigEndian
            }
            result = new ServiceBlockBoxLock(canOpen, canClose, timeProfileNumber, groupOrDoorNumber);
            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// A string that represents the value of this instance.
        /// </returns>
        public override string ToString()
        {
            String boxLockString = "BoxLock => TP-Index: " + this.TimeProfileNumber + ", ";
            if (this.CanOpen)
            {
                boxLockString += "Open, ";
            }
            if (this.CanClose)
            {
                boxLockString += "Close, ";
            }
            if (this.GroupOrDoorNumber == null)
            {
                boxLockString += "GroupOrDoorNumber: [None]";
            }
            else
            {
                boxLockString += "GroupOrDoorNumber: " + this.GroupOrDoorNumber;
            }
            return boxLockString;
        }

        #endregion
    }
}

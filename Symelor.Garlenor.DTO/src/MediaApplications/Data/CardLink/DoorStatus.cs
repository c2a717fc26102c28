using System;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    [Serializable]
    public class DoorStatus
    {

        #region Properties and Indexer

        /// <summary>
        /// Gets the door number (see remarks).
        /// </summary>
        /// <remarks>The door number is NOT identical with the installation index. If you would like to use
        /// the installation index to identify a lock (door) please use the InstallationIndex property
        /// from the LinkedMedia class instead.</remarks>
        public Int32 DoorNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is battery low.
        /// </summary>
        /// <value>
        /// True if this instance is battery low; otherwise, false.
        /// </value>
        public Boolean IsBatteryLow
        {
            get;
            internal set;
        }     
        
        /// <summary>
        /// Gets a value indicating whether this instance is trace back full.
        /// </summary>
        /// <value>
        /// True if this instance is trace back full; otherwise, false.
        /// </value>
        public Boolean IsTraceBackFull
        {
            get;
            internal set;
        }


        #endregion

        #region Constructors

        #endregion

        #region Methods

        /// <summary>
        /// Produces 2 bytes, little-endian: the door number in the low 14 bits, battery-low in bit
        /// 14 and trace-back-full in bit 15. Door numbers above 16383 lose their top bits.
        /// </summary>
        internal byte[] Serialize()
        {
            var byteArray = ((UInt16)this.DoorNumber).ToByteArrayLittleEndian();

            // reset flag bits
            byteArray[1] = (byte) (byteArray[1] & ~((1 << 7) | (1 << 6)));
            if (this.IsBatteryLow)
            {
                byteArray[1] = (byte) (byteArray[1] | (1 << 6));
            }
            if (this.IsTraceBackFull)
            {
                byteArray[1] = (byte)(byteArray[1] | (1 << 7));
            }
            return byteArray;
        }

        internal static DeserializeInfo TryDeserialize(byte[] byteArray, out DoorStatus result)
        {
            if (byteArray == null || byteArray.Length != 2)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }
            result = new DoorStatus();
            result.IsBatteryLow = ((byteArray[1] & (1 << 6)) != 0);
            result.IsTraceBackFull = ((byteArray[1] & (1 << 7)) != 0);
            // The flag bits are masked out of the high byte before rebuilding the door number. For
            // example, bytes 0x05 and 0xC1 give door 0x105, which is 261, with both flags set.
            result.DoorNumber = byteArray[0] + ((byteArray[1] & ~((1 << 7) | (1 << 6))) << 8);
            return DeserializeInfo.OK;
        }

        #endregion
    }
}

using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// keyfile entry (<see cref="Uid">media uid</see>, <see cref="MasterIndex">index to masterBStructure</see>
    /// and <see cref="TimeIndex">index to timeWindows</see>)
    /// </summary>
    public class KeyEntry : IComparable
    {
        private Uid _UID;

        /// <summary>
        /// Holds MasterBStructureIndex when the entry refers to a primary master.
        /// </summary>
        private byte _MasterIndex;
        //2 Bits index for media with different time config, 
        //2 Bits index for profile with different lock code
        private byte _Flags;

        /// <summary>
        /// The Uid
        /// </summary>
        public Uid UID
        {
            get { return _UID; }
            set { _UID = value; }
        }

        /// <summary>
        /// The index to masterBStructure
        /// </summary>
        public byte MasterIndex
        {
            get { return _MasterIndex; }
            set { _MasterIndex = value; }
        }

        /// <summary>
        /// The index to timeWindows
        /// </summary>
        public byte TimeIndex
        {
            // The low nibble of _Flags holds the time index, so values range from 0 to 15.
            get { return (byte)(_Flags & 0x0F); }
            set
            {
                // The high nibble is kept; bits of the value above the low four are dropped, so
                // 0x13 stores 3.
                _Flags &= 0xF0;
                // Bits 4 to 7 of value are masked off so they cannot overwrite the other flags.
                _Flags |= (byte)(value & 0x0F);
            }
        }

        /// <summary>
        /// Defines if the actuator checks if the media TimeConfigBits (former Timetransmitter) belongs to Twintime Media (default false)
        /// </summary>
        public Boolean CheckTwinTime
        {
            // Bit 7 of _Flags holds the twin-time check.
            get { return (_Flags & 0x80) > 0; }
            set
            {
                if (value)
                    _Flags |= 0x80;
                else
                    _Flags &= 0x7F;
            }
        }

        /// <summary>
        /// Defines if the actuator checks if the media is produced by Symelor (default true)
        /// </summary>
        public Boolean CheckIsSymelorMedia
        {
            // Bit 4 is inverted: when it is clear, the Symelor media check is on, which makes a
            // zero flag byte mean the check is enabled.
            get { return (_Flags & 0x10) == 0; }
            set
            {
                if (!value)
                    _Flags |= 0x10;
                else
                    _Flags &= 0xEF;
            }
        }

        internal Byte Flags
        {
            get { return _Flags; }
            set { _Flags = value; }
        }

        /// <summary>
        /// <see cref="MasterIndex">The index to masterBStructure</see> is set to this value if the actuator uses a media master (primary master)
        /// </summary>
        public static byte MasterBStructureIndex = 0xF0;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyEntry"/> class.
        /// </summary>
        public KeyEntry()
        {
            UID = new Uid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyEntry" /> class.
        /// </summary>
        /// <param name="uid">the uid.</param>
        /// <param name="timeIndex">the time index.</param>
        public KeyEntry(Uid uid, byte timeIndex)
            : this(uid, MasterBStructureIndex, timeIndex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyEntry" /> class.
        /// </summary>
        /// <param name="uid">the uid.</param>
        /// <param name="masterIndex">the master index.</param>
        /// <param name="timeIndex">the time index.</param>
        public KeyEntry(Uid uid, byte masterIndex, byte timeIndex)
        {
            UID = uid;
            MasterIndex = masterIndex;
            TimeIndex = timeIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyEntry" /> class.
        /// </summary>
        /// <param name="uid">the uid.</param>
        /// <param name="masterIndex">the master index.</param>
        /// <param name="timeIndex">the time index.</param>
        /// <param name="checkTwinTime">the twintime media marker.</param>
        /// <param name="checkIsSymelorMedia">the manufacturer marker.</param>
        public KeyEntry(Uid uid, byte masterIndex, byte timeIndex, bool checkTwinTime, bool checkIsSymelorMedia)
        {
            UID = uid;
            MasterIndex = masterIndex;
            TimeIndex = timeIndex;
            CheckTwinTime = checkTwinTime;
            CheckIsSymelorMedia = checkIsSymelorMedia;
        }

        /// <summary>
        /// Compares the current instance to the obj parameter.
        /// </summary>
        /// <param name="obj">compare object</param>
        /// <returns>
        /// The return value is a number indicating the sort order of the current instance compared to the object.
        /// </returns>
        public int CompareTo(object obj)
        {
            // An instance compares equal to itself without reading its UID.
            if (this == obj) return 0;

            byte[] thisVal = UID.Value;
            int len = thisVal.Length;
            // Casts directly, so a non-KeyEntry argument throws. The other UID must be at least as
            // long as this one.
            byte[] compareVal = ((KeyEntry)obj).UID.Value;

            // Bytes are compared from the last index downward, so the last byte is the most
            // significant.
            for (int i = len - 1; i >= 0; i--)
            {
                byte thisByte = thisVal[i];
                byte otherByte = compareVal[i];

                if (thisByte > otherByte)
                    return 1;

                if (thisByte < otherByte)
                    return -1;
            }

            return 0;
        }
    }
}

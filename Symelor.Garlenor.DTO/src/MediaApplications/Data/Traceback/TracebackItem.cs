using System;

using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Traceback
{
    /// <summary>
    /// 8 Byte Tracebackitem
    /// </summary>
    [Serializable]
    public class TracebackItem
    {
        /// <summary>
        /// Size of a TracebackItem in bytes.
        /// </summary>
        public const int TraceBackItemSize = 8;

        private byte[] _BinaryData;
        /// <summary>
        /// Get/Set timestamp (seconds since 2000) on an 8 byte TracebackItem
        /// </summary>
        public DateTime Timestamp
        {
            get 
            {
                uint val = (uint)_BinaryData[0];
				val += (uint)_BinaryData[1] * 256;
				val += (uint)_BinaryData[2] * 256 * 256;
				val += (uint)_BinaryData[3] * 256 * 256 * 256;
                
				// Little-endian seconds counter, as in ActuatorStatusEntry.
				return new TimeStamp(val).RepresentedDateTime;
            }
            set 
            {
				// Dates outside the open range from 2000-01-01 to 2099-12-31 23:59 are silently
				// ignored and the old bytes stay.
				if (value > new DateTime(2000, 1, 1) && value < new DateTime(2099, 12, 31, 23, 59, 00))
				{
					TimeStamp ts = new TimeStamp(value);                
					_BinaryData[0] = (byte)ts.TotalSeconds;
					_BinaryData[1] = (byte)(ts.TotalSeconds >> 8);
					_BinaryData[2] = (byte)(ts.TotalSeconds >> 16);
					_BinaryData[3] = (byte)(ts.TotalSeconds >> 24);
				}
            }
        }
        /// <summary>
        /// Get/Set administration domain index available on an 8 byte TracebackItem
        /// </summary>
        public byte AdminArea
        {
            get { return _BinaryData[4]; }
            set { _BinaryData[4] = value; }
        }
        /// <summary>
        /// Get/Set door number available on an 8 byte TracebackItem
        /// </summary>
        public ushort DoorNumber
        {
            get { return (ushort)(1 * this._BinaryData[5]
                             + 256 * this._BinaryData[6]); }
            set
            {
                this._BinaryData[5] = (byte)value;
                this._BinaryData[6] = (byte)(value >> 8);
            }
        }
        /// <summary>
        /// Get/Set Event available on an 8 byte TracebackItem
        /// </summary>
        public byte Event
        {
            get { return _BinaryData[7]; }
            set { _BinaryData[7] = value; }
        }
        /// <summary>
        /// Get BinaryData available on an 8 byte TracebackItem
        /// </summary>
        public byte[] BinaryData
        {
            get { return _BinaryData; }
        }

        public TracebackItem():this(new byte[8])
        { }
        /// <summary>
        /// Create from 8 byte binary form
        /// </summary>
        /// <param name="data">Bin. representation</param>
        public TracebackItem(byte[] data)
        {
            if ((data == null) || (data.Length != 8))
            {
                throw new ArgumentException("data must be 8 bytes in length");
            }
            // Kept by reference, so BinaryData and the caller's array are the same buffer.
            _BinaryData = data;
        }
    }
}

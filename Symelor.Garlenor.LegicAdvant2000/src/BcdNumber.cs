/*
 * Wraps a byte array of version parts and exposes it three ways: raw, as an unsigned integer read
 * big-endian, and as a dotted decimal string.
 */
using Symelor.Shared.Common.Extensions;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class BcdNumber
    {
        private byte[] _Data;
        public byte[] Data
        {
            get
            {
                return _Data;
            }
        }

        /// <summary>
        /// Computed on every read from the current bytes, so it follows any change made to the
        /// array.
        /// </summary>
        public uint Value { get { return _Data.ToUInt32BigEndian(); } }

        public BcdNumber(List<byte> data)
            : this(data.ToArray())
        {

        }

        public BcdNumber(byte[] data)
        {
            // The array is stored as given and not copied, so later changes by the caller show
            // through Data, Value and ToString.
            _Data = data;
        }

        /// <summary>
        /// Each byte is printed in decimal and the bytes are joined by dots: {2, 10, 3} gives
        /// "2.10.3". Null or empty data gives "".
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            if (_Data != null && _Data.Length > 0)
            {
                result += _Data[0];

                for (int i = 1; i < _Data.Length; i++)
                {
                    result += "." + _Data[i];
                }
            }

            return result;
        }

    }
}

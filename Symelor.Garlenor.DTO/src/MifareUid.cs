/*
 * A UID that can be shaped to Mifare lengths. CreateMifareConformUid keeps 4-, 7- and 10-byte
 * values as they are and pads other values up to the next of these sizes; for example, 5 bytes
 * become 7. The trimming constructors call FillUp, which widens a value shorter than 4 bytes to 4
 * bytes.
 */
using System;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class MifareUid : UID
    {
        public MifareUid(byte[] value)
            : base(value)
        {
        }

        // Example 00-00-00-00-00-00-96-ED
        public MifareUid(string value)
            : base(value)
        {
        }

        // Example 0F-1F-2F-12
        public MifareUid(string value, bool trim)
            : base(value, trim)
        {
            FillUp();
        }

        public MifareUid(byte[] value, bool trim)
            : base(value, trim)
        {
            FillUp();
        }

        public static MifareUid CreateMifareConformUid(byte[] value)
        {
            if (value.Length == 4 || value.Length == 7 || value.Length == 10)
            {
                return new MifareUid(value);
            }

            if (value.Length < 4)
            {
                return new MifareUid(value.ToByteArrayPadded(4));
            }

            if (value.Length < 7)
            {
                return new MifareUid(value.ToByteArrayPadded(7));
            }

            return new MifareUid(value.ToByteArrayPadded(10));
        }

        /// <summary>
        /// Right-aligns a short value in a 4-byte array with leading zeros; for example, AB-CD
        /// becomes 00-00-AB-CD. Values of 4 or more bytes are left unchanged.
        /// </summary>
        private void FillUp()
        {
            if (_Value.Length < 4)
            {
                var value = new byte[4];
                _Value.CopyTo(value, (4 - _Value.Length));
                _Value = value;
            }
        }
    }
}

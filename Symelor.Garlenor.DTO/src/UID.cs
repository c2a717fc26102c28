using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// The unique number of a medium, held as bytes with the most significant byte first.
    /// Two UIDs are equal and sort by the number their bytes make, so leading zero bytes do not count:
    /// 00 12 34 equals 12 34.
    /// </summary>
    [Serializable]
    public class UID : IComparable<UID>, IEquatable<UID>
    {
        /// <summary>
        /// Length in bytes of the UID field of the actuator files, where the value stands right-aligned.
        /// </summary>
        public const int SerializedLength = 10;

        protected byte[] _Value;

        /// <summary>
        /// The bytes, most significant first.
        /// </summary>
        public byte[] Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// The number of bytes of the value.
        /// </summary>
        public virtual int Length
        {
            get { return _Value == null ? 0 : _Value.Length; }
        }

        /// <summary>
        /// The text shown to a user.
        /// </summary>
        public virtual string DisplayValue
        {
            get { return ValueAsString; }
        }

        /// <summary>
        /// The bytes as hex digits without separators, most significant first: 0F 1F gives "0F1F".
        /// </summary>
        public string ValueAsString
        {
            get
            {
                if (_Value == null)
                {
                    return null;
                }
                StringBuilder text = new StringBuilder(_Value.Length * 2);
                foreach (byte b in _Value)
                {
                    text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// The bytes read as one unsigned big-endian number, in decimal: 01 00 gives "256".
        /// </summary>
        public string ValueAsDecimalString
        {
            get
            {
                if (_Value == null)
                {
                    return null;
                }
                byte[] littleEndian = new byte[_Value.Length + 1];
                for (int i = 0; i < _Value.Length; i++)
                {
                    littleEndian[i] = _Value[_Value.Length - 1 - i];
                }
                return new BigInteger(littleEndian).ToString(CultureInfo.InvariantCulture);
            }
        }

        public UID()
        {
        }

        public UID(byte[] value)
            : this(value, false)
        {
        }

        /// <summary>
        /// With trim, leading zero bytes are dropped (one byte stays for a value of zero).
        /// </summary>
        public UID(byte[] value, bool trim)
        {
            _Value = trim ? TrimLeadingZeros(value) : value;
        }

        /// <summary>
        /// Takes hex digits, most significant first, with or without '-', ':' or ' ' between the bytes:
        /// "0F-1F-2F-12" and "0F1F2F12" give the same value.
        /// </summary>
        public UID(string value)
            : this(value, false)
        {
        }

        public UID(string value, bool trim)
            : this(ParseHex(value), trim)
        {
        }

        /// <summary>
        /// The value right-aligned in size bytes, with zero bytes in front; a longer value keeps its last size bytes.
        /// </summary>
        public byte[] GetFixedSizeValue(int size)
        {
            byte[] result = new byte[size];
            if (_Value != null)
            {
                int count = Math.Min(size, _Value.Length);
                Array.Copy(_Value, _Value.Length - count, result, size - count, count);
            }
            return result;
        }

        /// <summary>
        /// The UID field of the actuator files: 10 bytes, the value right-aligned.
        /// </summary>
        public byte[] Serialize()
        {
            return GetFixedSizeValue(SerializedLength);
        }

        /// <summary>
        /// Writes the 10-byte UID field at index and moves index behind it.
        /// </summary>
        public void Serialize(byte[] destination, ref int index)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (index < 0 || destination.Length - index < SerializedLength)
            {
                throw new ArgumentException("The destination has no room for the UID at the index.", "destination");
            }
            Serialize().CopyTo(destination, index);
            index += SerializedLength;
        }

        /// <summary>
        /// Compares the numbers the bytes make; a null UID or value sorts first.
        /// </summary>
        public int CompareTo(UID other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }
            byte[] value1 = TrimLeadingZeros(_Value);
            byte[] value2 = TrimLeadingZeros(other._Value);
            if (value1 == null || value2 == null)
            {
                return (value1 == null ? 0 : 1) - (value2 == null ? 0 : 1);
            }
            if (value1.Length != value2.Length)
            {
                return value1.Length.CompareTo(value2.Length);
            }
            for (int i = 0; i < value1.Length; i++)
            {
                if (value1[i] != value2[i])
                {
                    return value1[i].CompareTo(value2[i]);
                }
            }
            return 0;
        }

        public bool Equals(UID other)
        {
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UID);
        }

        public override int GetHashCode()
        {
            byte[] value = TrimLeadingZeros(_Value);
            int hash = 17;
            if (value != null)
            {
                foreach (byte b in value)
                {
                    hash = (hash * 31) + b;
                }
            }
            return hash;
        }

        public static bool operator ==(UID uid1, UID uid2)
        {
            if (ReferenceEquals(uid1, null))
            {
                return ReferenceEquals(uid2, null);
            }
            return uid1.Equals(uid2);
        }

        public static bool operator !=(UID uid1, UID uid2)
        {
            return !(uid1 == uid2);
        }

        public override string ToString()
        {
            return ValueAsString;
        }

        private static byte[] TrimLeadingZeros(byte[] value)
        {
            if (value == null)
            {
                return null;
            }
            int start = 0;
            while (start < value.Length - 1 && value[start] == 0)
            {
                start++;
            }
            if (start == 0)
            {
                return value;
            }
            byte[] result = new byte[value.Length - start];
            Array.Copy(value, start, result, 0, result.Length);
            return result;
        }

        private static byte[] ParseHex(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            string digits = value.Replace("-", string.Empty).Replace(":", string.Empty).Replace(" ", string.Empty);
            if (digits.Length % 2 != 0)
            {
                digits = "0" + digits;
            }
            byte[] result = new byte[digits.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return result;
        }
    }
}

/*
 * Stores a key of 3 to 28 bytes, built from a byte array or from hex text, and exposes it as
 * bytes, hex text and a byte count. Both constructors throw ArgumentOutOfRangeException on
 * out-of-range input.
 */
using Symelor.Shared.Common.Extensions;
using System;
using System.Text.RegularExpressions;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// A CodingKey is a key value with a minimum length of 3 bytes (6 hex digits) and a maximum length of 28 bytes (56 hex digits).
    /// </summary>
    [Serializable]
    public class CodingKey
    {
        #region Fields

        public static readonly int MinLength = 3;
        public static readonly int MaxLength = 28;

        private byte[] _Value;

        #endregion

        #region Properties

        public byte[] Value => this._Value;

        public string ValueAsString => this.Value.ToHexStringBigEndian();

        public int Lenght => this.Value.Length;

        #endregion

        #region Constructor

        public CodingKey(byte[] value)
        {
            if (value == null || value.Length < MinLength || value.Length > MaxLength)
            {
                throw new ArgumentOutOfRangeException("value", "The byte array must have a length between 3 and 28!");
            }
            // The caller's array is stored by reference, so later changes to it show through
            // Value.
            this._Value = value;
        }
        public CodingKey(string value)
        {
            // The length is checked before padding, so 6 to 56 hex digits pass.
            if (string.IsNullOrEmpty(value) || value.Length < 2 * MinLength || value.Length > 2 * MaxLength)
            {
                throw new ArgumentOutOfRangeException("value", "The string must have a length between 6 and 56!");
            }
            // The check runs on upper-cased text, so lower-case digits are accepted;
            // Convert.ToByte with base 16 takes either case.
            if (!Regex.IsMatch(value.ToUpperInvariant(), "^[0-9A-F]*$"))
            {
                throw new ArgumentOutOfRangeException("value", "Only hex characters are allowed (0..9 and A..F)!");
            }
            if (value.Length % 2 != 0)
            {
                // An odd digit count gets a leading zero, e.g. "ABCDEF1" becomes "0ABCDEF1" and
                // yields bytes 0A BC DE F1.
                value = "0" + value;
            }
            this._Value = new byte[value.Length / 2];
            for (int i = 0; i < value.Length / 2; ++i)
            {
                string hexPair = value.Substring(i * 2, 2);
                this._Value[i] = Convert.ToByte(hexPair, 16);
            }
        }

        #endregion
    }
}

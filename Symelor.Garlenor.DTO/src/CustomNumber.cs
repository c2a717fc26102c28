/*
 * Holds a number as big-endian bytes in the UID base class and renders it according to a
 * CustomNumberEncoding. Each constructor sets Encoding to Hex. The plain-string, two-argument
 * byte-array and opted-in three-argument byte-array paths check that the value is non-zero and
 * fits in 80 bits. The decimal and string-with-trim paths do not check. ValueAsDecimalString,
 * returned by ToString, decodes by encoding, and Length gives the significant byte count, never
 * below four.
 */
using Symelor.Shared.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// CustomNumber (CustomNumber is unsafe! ) is a unique 80 bit number limit
    /// https://integrate.legic.com/primecls/en/documents/Customer_ID_Support.zip/README_CID.shtml
    /// </summary>
    [Serializable]
    public class CustomNumber : UID
    {
        #region Fields

        /// <summary>
        /// 80 bit length
        /// </summary>
        public static readonly byte CustomNumberLength = 10;

        /// <summary>
        /// Inclusive upper limit used by both Validate overloads.
        /// </summary>
        private static decimal MaxValue = Convert.ToDecimal("1208925819614629174706175"); // 2^80 - 1

        private CustomNumberEncoding _Encoding;

        #endregion

        #region Properties

        /// <summary>
        /// Returns empty when Value is null. ASCII maps bytes to characters, BCD to nibble digits,
        /// and Hex or any other encoding to the base-10 value.
        /// </summary>
        public string ValueAsDecimalString
        {
            get
            {
                string valueAsDecimalString = string.Empty;

                if (this.Value != null)
                {
                    switch (this.Encoding)
                    {
                        case CustomNumberEncoding.ASCII:
                            var valueHex = this.Value.ToHexStringBigEndian();
                            var valueAsDecimalStringBuilder = new StringBuilder();
                            // Reads whole hex pairs only; each pair becomes the char with that
                            // code, e.g. "41" gives "A".
                            for (int i = 0; i <= valueHex.Length - 2; i += 2)
                            {
                                valueAsDecimalStringBuilder.Append(Convert.ToString(Convert.ToChar(Int32.Parse(valueHex.Substring(i, 2), NumberStyles.HexNumber))));
                            }

                            valueAsDecimalString = valueAsDecimalStringBuilder.ToString();
                            break;
                        case CustomNumberEncoding.BCD:
                            valueAsDecimalString = this.Value.ConvertToBinaryCodedDecimalStringBigEndian();
                            break;
                        case CustomNumberEncoding.Hex:
                        default:
                            // The first byte is most significant, so {0x01, 0x2C} gives "300".
                            valueAsDecimalString = this.Value.ToDecimalBigEndian().ToString();
                            break;
                    }

                    //remove leading zeros
                    while (!string.IsNullOrEmpty(valueAsDecimalString) && valueAsDecimalString.StartsWith("0"))
                    {
                        // Applies to every encoding, so ASCII text starting with '0' is shortened
                        // as well, and zero ends as an empty string.
                        valueAsDecimalString = valueAsDecimalString.Remove(0, 1);
                    }
                }

                return valueAsDecimalString;
            }
        }

        /// <summary>
        /// Bytes are counted from the first non-zero one onward, and the last byte always counts.
        /// {0,0,0,0x05} gives 1, raised to the minimum of 4, and an 8-byte value with two leading
        /// zeros gives 6.
        /// </summary>
        public override int Length
        {
            get
            {
                int length = 0;

                for (int i = 0; i < this.Value.Length; i++)
                {

                    if ((this.Value[i] != 0) || (length > 0) || (this.Value.Length - i <= 1))
                    {
                        length += 1;
                    }
                }

                if (length < 4)
                {
                    return 4;
                }

                return length;
            }
        }

        public CustomNumberEncoding Encoding { get => _Encoding; set => _Encoding = value; }

        #endregion

        #region Constructor

        public CustomNumber()
        {
            this.Encoding = CustomNumberEncoding.Hex;
        }

        /// <summary>
        /// Chains through the decimal constructor, which does not validate, and then checks the
        /// stored bytes here.
        /// </summary>
        public CustomNumber(string value) : this(Convert.ToDecimal(value))
        {
            this.Encoding = CustomNumberEncoding.Hex;
            this.Validate(this.Value);
        }

        public CustomNumber(string value, bool trim) : base(value, trim)
        {
            this.Encoding = CustomNumberEncoding.Hex;
        }

        /// <summary>
        /// Skipping validation lets zero or values over 80 bits be stored.
        /// </summary>
        public CustomNumber(byte[] value, bool trim, bool doValidation) : base(value, trim)
        {
            this.Encoding = CustomNumberEncoding.Hex;
            if (doValidation)
            {
                this.Validate(this.Value);
            }
        }

        public CustomNumber(byte[] value, bool trim) : base(value, trim)
        {
            this.Encoding = CustomNumberEncoding.Hex;
            this.Validate(this.Value);
        }

        /// <summary>
        /// No range check on this path.
        /// </summary>
        public CustomNumber(decimal value) : base(value.ToByteArrayBigEndian(), true)
        {
            this.Encoding = CustomNumberEncoding.Hex;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A Hex-encoded number therefore prints in base 10, not hex.
        /// </summary>
        public override string ToString()
        {
            return ValueAsDecimalString;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Text of exactly "0" is rejected before parsing; other text is parsed and compared with
        /// MaxValue.
        /// </summary>
        private void Validate(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Equals("0"))
            {
                throw new ArgumentOutOfRangeException("value", "The CustomNumber must not be null, empty or 0!");
            }
            if (Convert.ToDecimal(value) > MaxValue)
            {
                throw new ArgumentOutOfRangeException("value", "The CustomNumber must be less or equal than 2^80!");
            }
        }

        /// <summary>
        /// Ten 0xFF bytes equal MaxValue and pass; any larger decoded value throws.
        /// </summary>
        private void Validate(byte[] value)
        {
            if (value == null || value.Length == 0 || value.ToDecimalBigEndian() == decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("value", "The CustomNumber must not be null, empty or 0!");
            }
            if (value.ToDecimalBigEndian() > MaxValue)
            {
                throw new ArgumentOutOfRangeException("value", "The CustomNumber must be less or equal than 2^80 = (10 Bytes)!");
            }
        }

        #endregion
    }

}

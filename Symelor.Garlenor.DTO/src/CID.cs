/*
 * Holds a customer identifier as big-endian bytes in the UID base class, with a text encoding
 * choice and related fields for key index, stamp and custom information. Each constructor sets
 * Encoding to Hex. The plain-string constructor, the two-argument byte-array constructor and the
 * three-argument one with doValidation set call Validate, which rejects zero and anything above
 * the 80-bit maximum. The decimal and string-with-trim paths skip that check.
 * ValueAsDecimalString, which ToString returns, decodes the bytes by Encoding, and Length counts
 * the significant bytes.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Shared.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// CID (Customer ID) is a unique 80 bit number limit
    /// https://integrate.legic.com/primecls/en/documents/Customer_ID_Support.zip/README_CID.shtml
    /// </summary>
    [Serializable]
    public class CID : UID
    {
        #region Fields

        /// <summary>
        /// 80 bit length
        /// </summary>
        public static readonly byte CIDLength = 10;

        /// <summary>
        /// Both Validate overloads compare against this bound: a value equal to it passes, anything
        /// larger throws.
        /// </summary>
        private static decimal MaxValue = Convert.ToDecimal("1208925819614629174706175"); // 2^80 - 1

        private ApplyingKeyType _UsedKeyIndex;
        private List<byte> _Stamp;
        private CidEncoding _Encoding;
        private string _CustomInformation;

        #endregion

        #region Properties

        /// <summary>
        /// Null Value gives an empty string. Otherwise the form of the text depends on Encoding:
        /// ASCII gives characters, BCD gives the nibble digits, and Hex or any other value gives
        /// the base-10 number.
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
                        case CidEncoding.ASCII:
                            // The hex text is read two digits at a time, and each pair becomes the
                            // char with that code, so pairs 31 and 32 give "12".
                            var valueHex = this.Value.ToHexStringBigEndian();
                            var valueAsDecimalStringBuilder = new StringBuilder();
                            // The bound i <= Length - 2 reads only whole pairs, so a lone trailing
                            // digit would be ignored.
                            for (int i = 0; i <= valueHex.Length - 2; i += 2)
                            {
                                valueAsDecimalStringBuilder.Append(Convert.ToString(Convert.ToChar(Int32.Parse(valueHex.Substring(i, 2), NumberStyles.HexNumber))));
                            }

                            valueAsDecimalString = valueAsDecimalStringBuilder.ToString();
                            break;
                        case CidEncoding.BCD:
                            valueAsDecimalString = this.Value.ConvertToBinaryCodedDecimalStringBigEndian();
                            break;
                        case CidEncoding.Hex:
                        default:
                            // The bytes are read most-significant first, so {0x01, 0x00} gives
                            // "256".
                            valueAsDecimalString = this.Value.ToDecimalBigEndian().ToString();
                            break;
                    }

                    //remove leading zeros
                    while (!string.IsNullOrEmpty(valueAsDecimalString) && valueAsDecimalString.StartsWith("0"))
                    {
                        // Stripping runs for every encoding, so an ASCII value beginning with the
                        // character '0' loses it too, and an all-zero result ends as an empty
                        // string.
                        valueAsDecimalString = valueAsDecimalString.Remove(0, 1);
                    }
                }

                return valueAsDecimalString;
            }
        }

        /// <summary>
        /// Counts bytes from the first non-zero byte to the end and reports at least 4. For
        /// example, {0,0,0x12,0x34,0x56} counts 3 and returns 4, and a 7-byte value with one
        /// leading zero returns 6.
        /// </summary>
        public override int Length
        {
            get
            {

                int length = 0;

                for (int i = 0; i < this.Value.Length; i++)
                {

                    // A non-zero byte starts the count, length > 0 keeps counting zeros after it,
                    // and the last-byte test counts the final byte even when all bytes are zero,
                    // giving 1 before the floor.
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

        public ApplyingKeyType UsedKeyIndex { get => _UsedKeyIndex; set => _UsedKeyIndex = value; }
        public List<byte> Stamp { get => _Stamp; set => _Stamp = value; }
        public CidEncoding Encoding { get => _Encoding; set => _Encoding = value; }
        public string CustomInformation { get => _CustomInformation; set => _CustomInformation = value; }

        #endregion

        #region Constructor

        public CID()
        {
            this.Encoding = CidEncoding.Hex;
        }

        /// <summary>
        /// Parses the text with Convert.ToDecimal under the current culture and chains to the
        /// decimal constructor. It then validates the resulting bytes, throwing
        /// ArgumentOutOfRangeException for zero or values over the maximum.
        /// </summary>
        public CID(string value)
            : this(Convert.ToDecimal(value))
        {
            this.Encoding = CidEncoding.Hex;
            this.Validate(this.Value);
        }

        /// <summary>
        /// The string and trim flag go straight to the base with no range check.
        /// </summary>
        public CID(string value, bool trim)
            : base(value, trim)
        {
            this.Encoding = CidEncoding.Hex;
        }

        /// <summary>
        /// With doValidation false, zero or values above the 80-bit maximum are kept.
        /// </summary>
        public CID(byte[] value, bool trim, bool doValidation)
            : base(value, trim)
        {
            this.Encoding = CidEncoding.Hex;
            if (doValidation)
            {
                this.Validate(this.Value);
            }
        }

        public CID(byte[] value, bool trim)
            : base(value, trim)
        {
            this.Encoding = CidEncoding.Hex;
            // Validate inspects this.Value after the base has stored it, not the raw argument.
            this.Validate(this.Value);
        }

        /// <summary>
        /// Converts to big-endian bytes with trim set; no range check runs here.
        /// </summary>
        public CID(decimal value)
            : base(value.ToByteArrayBigEndian(), true)
        {
            this.Encoding = CidEncoding.Hex;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the encoding-dependent text, so a Hex-encoded CID prints in base 10.
        /// </summary>
        public override string ToString()
        {
            return ValueAsDecimalString;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Null, empty or exactly "0" fail first; any other text is parsed with Convert.ToDecimal
        /// and compared with MaxValue.
        /// </summary>
        private void Validate(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Equals("0"))
            {
                throw new ArgumentOutOfRangeException("value", "The CID must not be null, empty or 0!");
            }
            if (Convert.ToDecimal(value) > MaxValue)
            {
                throw new ArgumentOutOfRangeException("value", "The CID must be less or equal than 2^80!");
            }
        }

        /// <summary>
        /// A value of ten 0xFF bytes equals MaxValue and passes; eleven bytes with a non-zero first
        /// byte exceed it and throw.
        /// </summary>
        private void Validate(byte[] value)
        {
            if (value == null || value.Length == 0 || value.ToDecimalBigEndian() == decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("value", "The CID must not be null, empty or 0!");
            }
            if (value.ToDecimalBigEndian() > MaxValue)
            {
                throw new ArgumentOutOfRangeException("value", "The CID must be less or equal than 2^80 = (10 Bytes)!");
            }
        }

        #endregion
    }

}

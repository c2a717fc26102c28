/*
 * Holds a customer number and a CID and maps them to and from a 13-byte block: three bytes of
 * customer number followed by ten bytes of CID, both tagged as BCD when read. Serialize writes the
 * parts into a zeroed buffer, and TryDeserialize splits a block back into them. The static helpers
 * convert hex text or bytes to BCD digits, decimal numbers or ASCII text with the same code as the
 * same-named helpers in CustomIdentification.
 */
using System;
using System.Linq;
using System.Text;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.EDataIdentification
{
    [Serializable]
    public class EDataIdentification
    {
        private CID _CID;

        public CID CID
        {
            get
            {
                return _CID;
            }
            set
            {
                _CID = value;
            }
        }

        private CustomNumber _CustomerNumber;

        public CustomNumber CustomerNumber
        {
            get
            {
                return _CustomerNumber;
            }
            set
            {
                _CustomerNumber = value;
            }
        }
 
        public EDataIdentification()
        {
        }

        public byte[] Serialize()
        {
            return Serialize(0);
        }

        /// <summary>
        /// A length of 0 means the standard 13 bytes; any other length sizes the buffer as given,
        /// and unwritten bytes stay zero. The CID is written right after the customer number's
        /// actual Value length, and only when a customer number is set, so a CID without a customer
        /// number leaves the buffer all zero. Only a 3-byte customer number puts the CID at offset
        /// 3, where TryDeserialize reads it. Contents longer than the buffer make Array.Copy throw
        /// ArgumentException.
        /// </summary>
        public byte[] Serialize(int length)
        {
            length = (length == 0) ? 13 : length;

            byte[] s = new byte[length];

            if (_CustomerNumber != null)
            {
                Array.Copy(_CustomerNumber.Value, 0, s, 0, _CustomerNumber.Value.Length);
                if (_CID != null)
                {
                    Array.Copy(_CID.Value, 0, s, _CustomerNumber.Value.Length, _CID.Value.Length);
                }
            }

            return s;
        }

        /// <summary>
        /// Needs at least 13 bytes and ignores any beyond that; bytes 0 to 2 become the customer
        /// number and bytes 3 to 12 the CID. No byte values are checked, so any block of sufficient
        /// length returns OK.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out EDataIdentification eDataIdentification)
        {
            eDataIdentification = null;
            if (byteArray == null || byteArray.Length < 13)
            {
                return DeserializeInfo.InvalidDataStructure;
            }
            eDataIdentification = new EDataIdentification();

            byte[] customerNumberArray = new byte[3];
            Array.Copy(byteArray, 0, customerNumberArray, 0, 3);
            eDataIdentification.CustomerNumber = new CustomNumber(customerNumberArray.ToArray(), false);
            eDataIdentification.CustomerNumber.Encoding = CustomNumberEncoding.BCD;

            byte[] cidArray = new byte[10];
            Array.Copy(byteArray, 3, cidArray, 0, 10);
            eDataIdentification.CID = new CID(cidArray.ToArray(), true);
            eDataIdentification.CID.Encoding = Symelor.Garlenor.DTO.MediaApplications.Configurations.CidEncoding.BCD;

            return DeserializeInfo.OK;
        }
       
        public static string ConvertToBinaryCodedDecimal(string hexString)
        {
            return ConvertToBinaryCodedDecimal(false, ConvertStringToByteArray(hexString));
        }

        public static string ConvertToBinaryCodedDecimal(bool isLittleEndian, string hexString)
        {
            return ConvertToBinaryCodedDecimal(isLittleEndian, ConvertStringToByteArray(hexString));
        }

        public static string ConvertToBinaryCodedDecimal(params byte[] bytes)
        {
            return ConvertToBinaryCodedDecimal(false, bytes);
        }

        /// <summary>
        /// Two digits per byte, high nibble first, with the byte order reversed when little-endian;
        /// throws ArgumentException on a nibble above 9. For example, {0x05, 0x21} gives "0521", or
        /// "2105" little-endian.
        /// </summary>
        public static string ConvertToBinaryCodedDecimal(bool isLittleEndian, params byte[] bytes)
        {
            // Convert the bytes passed in with binary-coded-decimal encoding
            // to a string of numbers.
            StringBuilder result = new StringBuilder(bytes.Length * 2);
            if (isLittleEndian)
            {
                for (int i = (bytes.Length - 1); i >= 0; i--)
                {
                    byte b = bytes[i];
                    // Get the high and low parts of the byte.
                    int highPart = b >> 4;
                    int lowPart = b & 0x0F;
                    // Check to ensure that each half of the byte is
                    // a valid binary-coded decimal.
                    if ((highPart > 9) || (lowPart > 9))
                    {
                        throw new ArgumentException(string.Format("One of the argument bytes was not in binary-coded decimal format: byte[{0}] = 0x{1:X2}.", i, b));
                    }
                    // Append the string digit versions of the high and low parts of
                    // the byte to the result.
                    result.Append(string.Format("{0}{1}", highPart, lowPart));
                }
            }
            else
            {
                for (int i = 0; i < (bytes.Length); i++)
                {
                    byte b = bytes[i];
                    // Get the high and low parts of the byte.
                    int highPart = b >> 4;
                    int lowPart = b & 0x0F;
                    // Check to ensure that each half of the byte is
                    // a valid binary-coded decimal.
                    if ((highPart > 9) || (lowPart > 9))
                    {
                        throw new ArgumentException(string.Format("One of the argument bytes was not in binary-coded decimal format: byte[{0}] = 0x{1:X2}.", i, b));
                    }
                    // Append the string digit versions of the high and low parts of
                    // the byte to the result.
                    result.Append(string.Format("{0}{1}", highPart, lowPart));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Two hex characters per byte; odd-length or non-hex text throws.
        /// </summary>
        private static byte[] ConvertStringToByteArray(string hexString)
        {
            int NumberChars = hexString.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Reads the bytes as one big-endian number in decimal, so "0100" gives "256"; more than 12
        /// bytes can overflow decimal.
        /// </summary>
        public static string ConvertToHexNumber(string hexString)
        {
            byte[] bytes = ConvertStringToByteArray(hexString);
            decimal value = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                value = value * 256 + bytes[i];
            }
            return value.ToString();
        }

        /// <summary>
        /// Turns hex pairs into characters, so "4142" gives "AB"; a trailing odd character is
        /// dropped.
        /// </summary>
        public static string ConvertToASCIINumber(string hexString)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i <= hexString.Length - 2; i += 2)
            {
                sb.Append(Convert.ToString(Convert.ToChar(Int32.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber))));
            }
            return sb.ToString();
        }
    }
}

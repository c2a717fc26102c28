/*
 * Builds a customer identification (CID, customer number and PIN) from a data block and a stamp,
 * following the rules in a CustomIdentificationSegment. It also offers static helpers that turn
 * hex text or bytes into BCD digits, decimal numbers or ASCII text. TryDeserialize handles the
 * three fields one after another with the same steps: gather bytes from the configured snippets
 * (or the stamp followed by the data when no snippets are set), render them as hex text, then cut
 * and join ranges of hex characters from that text. It converts the joined text back to bytes and
 * tags it with the configured encoding. A field whose index list is null or empty stays null. The
 * helpers share a private hex-pair parser and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CustomIdentification
{
    /// <summary>
    /// Mutable holder whose properties are null until TryDeserialize fills them or a caller sets
    /// them directly.
    /// </summary>
    [Serializable]
    public class CustomIdentification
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

        private CustomNumber _Pin;

        public CustomNumber Pin
        {
            get
            {
                return _Pin;
            }
            set
            {
                _Pin = value;
            }
        }

        /// <summary>
        /// Custom information bytes cut from the CID hex text; stays null unless the segment has
        /// CID indexes and custom information indexes.
        /// </summary>
        private List<byte> _CustomInformation;

        public List<byte> CustomInformation
        {
            get
            {
                return _CustomInformation;
            }
            set
            {
                _CustomInformation = value;
            }
        }

        public CustomIdentification()
        {
        }

        /// <summary>
        /// Uses the segment's own StampData as the stamp.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CustomIdentification customIdentification, CustomIdentificationSegment segment)
        {
            return TryDeserialize(byteArray, out customIdentification, segment, segment.StampData);
        }

        /// <summary>
        /// Returns InvalidDataStructure for null or empty data, for a null stamp, or for a custom
        /// information index beyond the CID hex text. Otherwise it returns OK, even when no index
        /// list is set and every property stays null. Snippet or index ranges outside their sources
        /// throw from Array.Copy, List.GetRange or Substring rather than yielding a
        /// DeserializeInfo.
        /// </summary>
        public static DeserializeInfo TryDeserialize(byte[] byteArray, out CustomIdentification customIdentification, CustomIdentificationSegment segment, List<byte> stamp)
        {
            customIdentification = null;
            if (byteArray == null || byteArray.Length < 1)
            {
                return DeserializeInfo.InvalidDataStructure;
            }
            if (stamp == null)
            {
                return DeserializeInfo.InvalidDataStructure;
            }
            
            // Created before any field is built, so an InvalidDataStructure from the custom
            // information check still leaves this partly filled object in the out parameter.
            customIdentification = new CustomIdentification();

            if (segment.CidIndexes != null && segment.CidIndexes.Count > 0)
            {
                List<byte> cidList = new List<byte>();
                // With no CID snippets the source is the whole stamp followed by the whole data,
                // and the loop below adds nothing.
                if (segment.CidData.Count == 0)
                {
                    cidList.AddRange(stamp);
                    cidList.AddRange(byteArray);
                }
                // Snippets are appended in list order: Evd copies Start/Length bytes from the
                // data, Stamp copies them from the stamp, Manual appends the snippet's own bytes,
                // and any other source adds nothing.
                foreach (CustomIdentificationSnippet snippet in segment.CidData)
                {
                    if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Evd)
                    {
                        byte[] tmpData = new byte[snippet.Length];
                        Array.Copy(byteArray, snippet.Start, tmpData, 0, snippet.Length);
                        cidList.AddRange(tmpData);
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Stamp)
                    {
                        cidList.AddRange(stamp.GetRange((int)snippet.Start, (int)snippet.Length));
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Manual)
                    {
                        cidList.AddRange(snippet.ManualData);
                    }
                }

                // The indexes below count hex characters, two per byte, so a range can start or
                // end in the middle of a byte. For example, with hex text "123456", the ranges
                // {Start 2, Length 2} then {Start 0, Length 2} join to "5612", which
                // ToHexByteArray then converts.
                string cidString = cidList.ToArray().ToHexStringBigEndian();
                string cidFullString = segment.CidIndexes.Aggregate(string.Empty, (current, snippetIndex) => current + cidString.Substring((int)snippetIndex.Start, (int)snippetIndex.Length));

                customIdentification.CID = new CID(cidFullString.ToHexByteArray(), false);
                
                // Any value other than Ascii or Bcd, including Hex, maps to Hex.
                switch (segment.CidEncoding)
                {
                    case CustomIdentSegmentCidEnc.Ascii:
                        customIdentification.CID.Encoding = CidEncoding.ASCII;
                        break;
                    case CustomIdentSegmentCidEnc.Bcd:
                        customIdentification.CID.Encoding = CidEncoding.BCD;
                        break;
                    case CustomIdentSegmentCidEnc.Hex:
                    default:
                        customIdentification.CID.Encoding = CidEncoding.Hex;
                        break;
                }
                if (segment.CustomInformationIndexes != null && segment.CustomInformationIndexes.Count > 0)
                {
                    // Each custom information index selects one hex character, so the largest must
                    // lie inside the CID hex text; for example, text of 8 characters allows
                    // indexes 0 to 7.
                    if ((cidString.Length - 1) < segment.CustomInformationIndexes.Max())
                    {
                        return DeserializeInfo.InvalidDataStructure;
                    }
                
                    // Picks from the full CID hex text, not from the joined index selection, and
                    // stores the result both as bytes and as the CID's string.
                    string customInformationString = segment.CustomInformationIndexes.Aggregate(string.Empty, (current, customInformationIndex) => current + cidString.Substring((int)customInformationIndex, 1));
                    customIdentification.CustomInformation = customInformationString.ToHexByteArray().ToList();
                    customIdentification.CID.CustomInformation = customInformationString;
                }
            }

            // The customer number goes through the same steps as the CID, using its own snippets,
            // indexes and encoding, and has no custom information part.
            if (segment.CustomerNumberIndexes != null && segment.CustomerNumberIndexes.Count > 0)
            {
                List<byte> cnList = new List<byte>();
                if (segment.CustomerNumberData.Count == 0)
                {
                    cnList.AddRange(stamp);
                    cnList.AddRange(byteArray);
                }
                foreach (CustomIdentificationSnippet snippet in segment.CustomerNumberData)
                {
                    if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Evd)
                    {
                        byte[] tmpData = new byte[snippet.Length];
                        Array.Copy(byteArray, snippet.Start, tmpData, 0, snippet.Length);
                        cnList.AddRange(tmpData);
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Stamp)
                    {
                        cnList.AddRange(stamp.GetRange((int)snippet.Start, (int)snippet.Length));
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Manual)
                    {
                        cnList.AddRange(snippet.ManualData);
                    }
                }

                string cnString = cnList.ToArray().ToHexStringBigEndian();
                string cnFullString = segment.CustomerNumberIndexes.Aggregate(string.Empty, (current, snippetIndex) => current + cnString.Substring((int)snippetIndex.Start, (int)snippetIndex.Length));

                customIdentification.CustomerNumber = new CustomNumber(cnFullString.ToHexByteArray(), false);
                
                switch (segment.CustomerNumberEncoding)
                {
                    case CustomIdentSegmentCnEnc.Ascii:
                        customIdentification.CustomerNumber.Encoding = CustomNumberEncoding.ASCII;
                        break;
                    case CustomIdentSegmentCnEnc.Bcd:
                        customIdentification.CustomerNumber.Encoding = CustomNumberEncoding.BCD;
                        break;
                    case CustomIdentSegmentCnEnc.Hex:
                    default:
                        customIdentification.CustomerNumber.Encoding = CustomNumberEncoding.Hex;
                        break;
                }
            }

            if (segment.PinIndexes != null && segment.PinIndexes.Count > 0)
            {
                // The same stamp-then-data fallback as for the CID applies when no PIN snippets
                // are set.
                List<byte> pinList = new List<byte>();
                if (segment.PinData.Count == 0)
                {
                    pinList.AddRange(stamp);
                    pinList.AddRange(byteArray);
                }
                foreach (CustomIdentificationSnippet snippet in segment.PinData)
                {
                    if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Evd)
                    {
                        byte[] tmpData = new byte[snippet.Length];
                        Array.Copy(byteArray, snippet.Start, tmpData, 0, snippet.Length);
                        pinList.AddRange(tmpData);
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Stamp)
                    {
                        pinList.AddRange(stamp.GetRange((int)snippet.Start, (int)snippet.Length));
                    }
                    else if (snippet.DataSource == Garlenor.DTO.MediaApplications.Configurations.LegicSegments.DataSource.Manual)
                    {
                        pinList.AddRange(snippet.ManualData);
                    }
                }

                string pinString = pinList.ToArray().ToHexStringBigEndian();
                string pinFullString = segment.PinIndexes.Aggregate(string.Empty, (current, snippetIndex) => current + pinString.Substring((int)snippetIndex.Start, (int)snippetIndex.Length));

                // The PIN is stored as a CustomNumber like the customer number, so its encoding
                // uses CustomNumberEncoding values; unmatched settings fall back to Hex.
                customIdentification.Pin = new CustomNumber(pinFullString.ToHexByteArray(), false);
                
                switch (segment.PinEncoding)
                {
                    case CustomIdentSegmentPinEnc.Ascii:
                        customIdentification.Pin.Encoding = CustomNumberEncoding.ASCII;
                        break;
                    case CustomIdentSegmentPinEnc.Bcd:
                        customIdentification.Pin.Encoding = CustomNumberEncoding.BCD;
                        break;
                    case CustomIdentSegmentPinEnc.Hex:
                    default:
                        customIdentification.Pin.Encoding = CustomNumberEncoding.Hex;
                        break;
                }
            }

            return DeserializeInfo.OK;
        }

        /// <summary>
        /// Parses the hex text into bytes and reads them in order, so "0912" gives "0912".
        /// </summary>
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
        /// Each byte yields two digits, high nibble first; the little-endian flag only reverses
        /// byte order. For example, {0x12, 0x34} gives "1234" normally and "3412" little-endian. A
        /// nibble above 9, as in 0x1A, throws ArgumentException naming that byte's index, and an
        /// empty array gives an empty string.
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
        /// Reads two hex characters per byte from the start. With odd-length text the last
        /// Substring call throws, and non-hex characters make Convert.ToByte throw FormatException.
        /// </summary>
        private static byte[] ConvertStringToByteArray(string hexString)
        {
            int NumberChars = hexString.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = System.Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Treats the bytes as one unsigned big-endian number and returns it in decimal; for
        /// example, "01FF" gives 1*256+255 = "511". A decimal holds at most 12 full bytes, so
        /// longer input can throw OverflowException.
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
        /// Turns each pair of hex characters into the character with that code, so "3132" gives
        /// "12"; a trailing odd character is ignored because the loop stops two characters before
        /// the end.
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

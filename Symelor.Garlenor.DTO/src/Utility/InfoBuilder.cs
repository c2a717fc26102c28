using System.Globalization;
using System.Text;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Utility
{
    /// <summary>
    /// Writes the lines of the human-readable dumps (GetInfoText/Append of the DTOs).
    /// </summary>
    public static class InfoBuilder
    {
        /// <summary>
        /// Indent of a line one level below a heading.
        /// </summary>
        public static readonly string InfoTextIndent1 = "  ";

        /// <summary>
        /// Indent of a line two levels below a heading.
        /// </summary>
        public static readonly string InfoTextIndent2 = "    ";

        public static StringBuilder AddInfoEmptyLine(StringBuilder text)
        {
            return text.AppendLine();
        }

        /// <summary>
        /// Appends the line as it is, without formatting.
        /// </summary>
        public static StringBuilder AddInfoLine(StringBuilder text, string line)
        {
            return text.AppendLine(line);
        }

        /// <summary>
        /// Appends string.Format(format, args) as a line; a null argument prints as nothing.
        /// </summary>
        public static StringBuilder AddInfoLine(StringBuilder text, string format, params object[] args)
        {
            return text.AppendLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// Appends the format with the value as {0} in the given number format: DecOnly "42",
        /// HexOnly "0x0000002A", DecHex "42 (0x0000002A)"; null prints as nothing.
        /// </summary>
        public static StringBuilder AddInfoLine(StringBuilder text, string format, uint? value, NullableUInt32Format numberFormat)
        {
            string valueText = string.Empty;
            if (value.HasValue)
            {
                switch (numberFormat)
                {
                    case NullableUInt32Format.HexOnly:
                        valueText = string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", value.Value);
                        break;
                    case NullableUInt32Format.DecHex:
                        valueText = string.Format(CultureInfo.InvariantCulture, "{0} (0x{0:X8})", value.Value);
                        break;
                    default:
                        valueText = value.Value.ToString(CultureInfo.InvariantCulture);
                        break;
                }
            }
            return AddInfoLine(text, format, valueText);
        }

        /// <summary>
        /// Appends the item's own description; a null item gives an empty line.
        /// </summary>
        public static StringBuilder AddInfoLine(StringBuilder text, IStringBuilderAppendable item)
        {
            if (item == null)
            {
                return AddInfoEmptyLine(text);
            }
            return item.Append(text);
        }

        /// <summary>
        /// Appends the bytes as hex pairs separated by blanks, without line break: "01 A2 FF".
        /// </summary>
        public static StringBuilder AddInfo(StringBuilder text, byte[] data)
        {
            if (data == null)
            {
                return text;
            }
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                {
                    text.Append(' ');
                }
                text.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            return text;
        }
    }
}

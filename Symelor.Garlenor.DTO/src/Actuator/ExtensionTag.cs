/*
 * Holds a tag as a path of 16-bit numbers plus optional raw bytes, and appends it as one text
 * line.
 */
using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Serializable]
    [PD1460Compatible]
    public class ExtensionTag : IStringBuilderAppendable
    {
        /// <summary>
        /// Both arrays are kept as the references they were given; the properties neither copy nor
        /// check them.
        /// </summary>
        private ushort[] _Path;
        private byte[] _Data;

        public ushort[] Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Writes the path as four-digit hex numbers joined by backslashes, so {0x0001, 0x00A2}
        /// prints as 0x0001\0x00A2. Path must not be null, because its Length is read directly.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            ushort[] path = Path;
            for (int i = 0; i < path.Length; i++)
            {
                if (i > 0)
                {
                    text.Append('\\');
                }
                text.AppendFormat("0x{0:X04}", path[i]);
            }
            byte[] data = Data;
            // When Data is null, the line holds only the path.
            if (data != null)
            {
                text.Append(" = 0x ");
                InfoBuilder.AddInfo(text, data);
            }
            InfoBuilder.AddInfoEmptyLine(text);
            return text;
        }
    }
}

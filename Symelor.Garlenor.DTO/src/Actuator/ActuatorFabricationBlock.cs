/*
 * Describes one flash block, a byte offset plus data bytes, as a special tag, with a copy
 * constructor, a rolling hash over offset and data, and a text dump that follows the base tag's
 * output.
 */
using System;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    [Serializable]
    public class ActuatorFabricationBlock : ActuatorSpecialTag
    {
        #region Fields

        private Byte _Offset;
        private Byte[] _Data;

        #endregion

        /// <summary>
        /// Memory start offset of flash block
        /// </summary>   
        [PD1460Compatible]
        public Byte Offset { get => _Offset; set => _Offset = value; }

        /// <summary>
        /// Flash pages to write into Quarantine Area
        /// </summary>
        [PD1460Compatible]
        public Byte[] Data { get => _Data; set => _Data = value; }

        public ActuatorFabricationBlock() { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ActuatorFabricationBlock(ActuatorFabricationBlock reference)
        {
            this.Name = reference.Name;
            this.Offset = reference.Offset;
            // The copy shares the same Data array with the reference, so changing its bytes
            // affects both objects.
            this.Data = reference.Data;
        }

        public Int32 CurrentHash
        {
            get
            {
                // Seeds with Offset, then for each byte hash = 31 * hash + byte; e.g. Offset 1,
                // Data {2, 3} gives 33, then 1026. A null Data yields just Offset.
                Int32 hashValue = this.Offset;
                if (this.Data != null)
                    foreach (Byte item in this.Data)
                        hashValue = 31 * hashValue + item;
                return hashValue;
            }
        }
  
        public override StringBuilder Append(StringBuilder text)
        {
            // Base output comes first so the block details follow the tag's own lines.
            base.Append(text);

            int dataLength = this.Data == null ? 0 : this.Data.Length;

            InfoBuilder.AddInfoLine(text, "   Offset              : {0} (0x{0:X8})", this.Offset);
            InfoBuilder.AddInfoLine(text, "   Number of Data Bytes: {0} (0x{0:X2})", dataLength);
            InfoBuilder.AddInfoLine(text, "   Data (Hex)          : {0}", this.Data.ToHexStringDebugBigEndian());
            InfoBuilder.AddInfoEmptyLine(text);
            return text;
        }
    }
}

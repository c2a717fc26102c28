/*
 * Configures a segment with organisation and function levels, a launch data length and extended
 * write permission settings, and writes them as bytes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class SamSegment : BaseSegmentType
    {
        public bool IsOrganisationLevelEnabled { get; set; }
        public int FunctionLevel { get; set; }
        public int LauchDataLength { get; set; }
        public int ExtendedWritePermissionLength { get; set; }
        public byte[] ExtendedWritePermissionStartAddress { get; set; }
        public byte[] ExtendedWritePermissionStartAddressMIM { get; set; }
        public bool IsAutomaticShadowMemoryForExtendedWritePermissionEnabled { get; set; }
        public ExtendedWritePermissionMode ExtendedWritePermissionMode { get; set; }

        public SamSegment() { }

        /// <summary>
        /// Writes, in order: the flag, then FunctionLevel, LauchDataLength and
        /// ExtendedWritePermissionLength each cut to one byte, both start-address arrays whole, the
        /// shadow-memory flag, the mode value, the stamp count and the stamp bytes. No length
        /// prefix comes before the arrays, so their own lengths decide where the later fields land.
        /// A null array or null StampData throws.
        /// </summary>
        public override List<byte> Serialize()
        {
            var result = new List<byte>
            {

                (byte) (this.IsOrganisationLevelEnabled ? 1 : 0), (byte) this.FunctionLevel,
                (byte) this.LauchDataLength, (byte) this.ExtendedWritePermissionLength
            };
            result.AddRange(this.ExtendedWritePermissionStartAddress);
            result.AddRange(this.ExtendedWritePermissionStartAddressMIM);
            result.Add((byte)(this.IsAutomaticShadowMemoryForExtendedWritePermissionEnabled
                ? 1
                : 0));
            result.Add((byte)this.ExtendedWritePermissionMode);
            result.Add((byte)this.StampData.Count);
            result.AddRange(this.StampData);
            return result;
        }
    }
}

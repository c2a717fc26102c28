/*
 * Configures a segment that holds only an organisation-level flag and stamp data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class GamSegment : BaseSegmentType
    {
        public bool IsOrganisationLevelEnabled { get; set; }

        public GamSegment() {}

        /// <summary>
        /// Writes the flag as 1 or 0, a fixed 0x10 byte, the stamp count as one byte, then the
        /// stamp; a null StampData throws.
        /// </summary>
        public override List<byte> Serialize()
        {
            var result = new List<byte>
            {
                (byte)(this.IsOrganisationLevelEnabled ? 1 : 0),
                (byte)0x10,
                (byte)this.StampData.Count
            };
            result.AddRange(this.StampData);
            return result;
        }
    }
}

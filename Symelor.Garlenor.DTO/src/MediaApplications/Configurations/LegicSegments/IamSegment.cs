/*
 * Configures a segment with an organisation-level flag, a function level and stamp data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class IamSegment : BaseSegmentType
    {
        public bool IsOrganisationLevelEnabled { get; set; }
        public int FunctionLevel { get; set; }
        
        public IamSegment() { }
        
        /// <summary>
        /// Writes the flag as 1 or 0, FunctionLevel cut to its low byte (so 258 becomes 2), the
        /// stamp count, then the stamp bytes.
        /// </summary>
        public override List<byte> Serialize()
        {
            var result = new List<byte>
            {
                (byte) (this.IsOrganisationLevelEnabled ? 1 : 0), (byte) this.FunctionLevel,
                (byte) this.StampData.Count
            };
            result.AddRange(this.StampData);
            return result;
        }
    }
}

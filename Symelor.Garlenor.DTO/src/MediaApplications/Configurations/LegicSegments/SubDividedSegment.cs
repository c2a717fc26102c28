/*
 * Presets a LEGIC-encrypted data segment with no key that carries a list of parts; its length and
 * read-only values stay zero until set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class SubDividedSegment : DataSegment
    {
        public List<SegmentPart> SegmentParts { get; set; }
        
        public SubDividedSegment()
        {
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
            WriteReadProtectionKeyLength = 0;
        }
    }
}

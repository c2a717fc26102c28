/*
 * Presets a LEGIC data segment of 400 bytes with LEGIC encryption and no read-only part.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class OSSSegment : DataSegment
    {
        public OSSSegment()
        {
            ReadOnlyLength = 0;
            SegmentDataLength = 400;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
        }
    }
}

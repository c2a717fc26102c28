/*
 * Presets a LEGIC data segment of 6 bytes with LEGIC encryption and nothing read-only; the key
 * length stays zero.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class LockerLockSegment : DataSegment
    {
        public LockerLockSegment()
        {
            ReadOnlyLength = 0;
            SegmentDataLength = 6;
            SegmentEncryption = SegmentEncryption.LegicEncryption;

            IsWholeSegmentReadOnly = false;
        }
    }
}

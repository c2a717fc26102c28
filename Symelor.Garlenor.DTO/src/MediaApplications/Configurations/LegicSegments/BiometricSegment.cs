/*
 * Configures a LEGIC data segment preset to 640 data bytes with LEGIC encryption, nothing
 * read-only and no protection key; Serialize comes from DataSegment.
 */
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class BiometricSegment : DataSegment
    {
        public BiometricSegment()
        {
            SegmentDataLength = 640;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 0;
            WriteReadProtectionKeyLength = 0;
        }
    }
}

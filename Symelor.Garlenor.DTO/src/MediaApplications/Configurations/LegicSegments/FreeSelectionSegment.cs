/*
 * Presets a LEGIC free-selection data segment: 48 bytes with LEGIC encryption by default, or a
 * caller-given length and encryption. Either way nothing is read-only, and the key length stays at
 * its default of zero.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class FreeSelectionSegment : DataSegment
    {
        public FreeSelectionSegment()
        {
            ReadOnlyLength = 0;
            SegmentDataLength = 48;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
        }

        public FreeSelectionSegment(ushort datalength, SegmentEncryption encryption)
        {
            ReadOnlyLength = 0;
            SegmentDataLength = datalength;
            SegmentEncryption = encryption;
            IsWholeSegmentReadOnly = false;
        }
    }
}

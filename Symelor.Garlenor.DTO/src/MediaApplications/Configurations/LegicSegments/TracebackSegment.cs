/*
 * Presets a LEGIC data segment whose first 2 bytes are read-only. It is 484 bytes long by default,
 * or takes a caller-given length and encryption; the key length stays zero.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class TracebackSegment : DataSegment
    {
        public TracebackSegment()
        {
            SegmentDataLength = 484;
            SegmentEncryption = SegmentEncryption.LegicEncryption;

            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 2;
            WriteReadProtectionKeyLength = 0;
        }
        
        public TracebackSegment(ushort datalength, SegmentEncryption encryption)
        {
            SegmentDataLength = datalength;
            SegmentEncryption = encryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 2;
            WriteReadProtectionKeyLength = 0;
        }
    }
}

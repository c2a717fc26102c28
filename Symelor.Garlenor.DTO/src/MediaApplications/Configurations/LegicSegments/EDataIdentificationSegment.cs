/*
 * Presets a 15-byte, wholly read-only, LEGIC-encrypted segment with a 2-byte protection key and a
 * 16-bit CRC at address 13 with stamp-on flags. It adds a CustomerNumber list that starts null and
 * that the inherited Serialize never writes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class EDataIdentificationSegment : DataSegment
    {
        private List<byte> _CustomerNumber;
        public List<byte> CustomerNumber
        {
            get
            {
                return _CustomerNumber;
            }
            set
            {
                _CustomerNumber = value;
            }
        }
        
        public EDataIdentificationSegment()
        {
            SegmentDataLength = 15;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = true;
            ReadOnlyLength = 0;
            WriteReadProtectionKeyLength = 2;
            CrcAdress = 13;
            CrcType = CrcType.Crc16Bit;
            CrcFlagsPrime = CrcFlagsPrime.StampOn;
        }
    }
}

/*
 * Base for most LEGIC data segments: holds the header settings and data bytes and writes them as
 * one byte list. Subclasses mostly just preset the values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class DataSegment : DataAndLegicAccessBaseSegmentType
    {
        /// <summary>
        /// configuration segments are allways 1600 segments in total size
        /// </summary>
        public const int ConfigurationSegmentSize = 1600;
        public SegmentEncryption SegmentEncryption { get; set; }
        public UInt16 ReadOnlyLength { get; set; }
        public Boolean IsWholeSegmentReadOnly { get; set; }
        public UInt16 WriteReadProtectionKeyLength { get; set; } 
        public virtual UInt16 SegmentDataLength { get; set; }
        public List<Byte> Data { get; set; }
        
        public DataSegment()
        {
        }

        public override List<byte> Serialize()
        {
            return Serialize(Data.Count);
        }
        /// <summary>
        /// Writes a zero byte, the encryption value, ReadOnlyLength big-endian, the read-only flag
        /// as 1 or 0, the key length, SegmentDataLength big-endian, the stamp count and stamp
        /// bytes, then byteAmountOfData and that many leading bytes of Data. Counts and the key
        /// length are cast to one byte, so 300 becomes 44. GetRange throws if the amount exceeds
        /// Data.Count.
        /// </summary>
        public List<byte> Serialize(int byteAmountOfData)
        {
            var result = new List<byte>
            {
                0,
                (byte)this.SegmentEncryption
            };
            result.AddRange(this.ReadOnlyLength.ToByteArrayBigEndian());
            result.Add((byte)(this.IsWholeSegmentReadOnly ? 1 : 0));
            result.Add((byte)this.WriteReadProtectionKeyLength);
            result.AddRange(this.SegmentDataLength.ToByteArrayBigEndian());
            result.Add((byte)this.StampData.Count);
            result.AddRange(this.StampData);
            result.Add((byte)byteAmountOfData);
            result.AddRange(this.Data.GetRange(0, byteAmountOfData));
            return result;
        }
    }
}

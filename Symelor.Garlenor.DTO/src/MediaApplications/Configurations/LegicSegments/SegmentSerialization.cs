/*
 * Defines the common segment base and several segment kinds. BaseSegmentType gives each segment an
 * Id, stamp bytes and an abstract Serialize for the byte form. LegicAccessSegment writes its own
 * layout, the DataSegment subclasses preset header values and reuse DataSegment.Serialize, and
 * XamSegment writes a short flag-plus-stamp form. IdentificationSegment and KGHSegment override
 * properties so that setting one value updates a related header field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Lists the concrete subclasses XmlSerializer may meet behind a BaseSegmentType reference.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DataAndLegicAccessBaseSegmentType))]
    [XmlInclude(typeof(DataSegment))]
    [XmlInclude(typeof(LegicAccessSegment))]
    [XmlInclude(typeof(ActuatorStatusSegment))]
    [XmlInclude(typeof(AdvantIDSegment))]
    [XmlInclude(typeof(CardLinkSegment))]
    [XmlInclude(typeof(IdentificationSegment))]
    [XmlInclude(typeof(KGHSegment))]
    [XmlInclude(typeof(SubDividedSegment))]
    [XmlInclude(typeof(TracebackSegment))]
    [XmlInclude(typeof(LockerLockSegment))]
    [XmlInclude(typeof(FreeSelectionSegment))]
    [XmlInclude(typeof(OSSSegment))]
    [XmlInclude(typeof(BiometricSegment))]
    [XmlInclude(typeof(CustomIdentificationSegment))]
    [XmlInclude(typeof(EDataIdentificationSegment))]
    public abstract class BaseSegmentType
    {
        public UInt32 Id { get; set; }
        /// <summary>
        /// Virtual so subclasses can attach side effects to setting the stamp; the Serialize
        /// overrides here write its count as one byte followed by the bytes.
        /// </summary>
        public virtual List<byte> StampData { get; set; }
        public abstract List<Byte> Serialize();     
    }

    [Serializable]
    public class LegicAccessSegment : DataAndLegicAccessBaseSegmentType
    {
        public UInt32 ReadOnlyLengthIdUd { get; set; }
        public UInt32 WriteProtectionKeyLength { get; set; }
        
        public List<Byte> IdNumber { get; set; }
        public Byte MediaVersion { get; set; }
        public Byte Tmpf { get; set; }
        public List<Byte> Data { get; set; }
        
        public LegicAccessSegment() { }

        /// <summary>
        /// Writes a zero byte, ReadOnlyLengthIdUd and WriteProtectionKeyLength each cut to one
        /// byte, the stamp count and stamp bytes, a length byte, IdNumber, MediaVersion, Tmpf, then
        /// Data.
        /// </summary>
        public override List<byte> Serialize()
        {
            var result = new List<byte>
            {
                0,
                (byte)this.ReadOnlyLengthIdUd,
                (byte)this.WriteProtectionKeyLength,
                (byte)this.StampData.Count
            };
            result.AddRange(this.StampData);
            // Data.Count plus 20, computed from Data alone and not from IdNumber's actual count.
            // Five data bytes give 25; more than 235 data bytes wrap past 255.
            result.Add((byte)(this.Data.Count + 10 + 1 + 1 + 8));
            result.AddRange(this.IdNumber);
            result.Add(this.MediaVersion);
            result.Add(this.Tmpf);
            result.AddRange(this.Data);
            return result;
        }
    }

    [Serializable]
    public class ActuatorStatusSegment : DataSegment
    {
        /// <summary>
        /// Defaults to 32 bytes, LEGIC encryption, nothing read-only and no key; the second
        /// constructor takes the length and encryption and keeps the rest.
        /// </summary>
        public ActuatorStatusSegment()
        {
            SegmentDataLength = 32;
            SegmentEncryption = SegmentEncryption.LegicEncryption;

            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 0;
            WriteReadProtectionKeyLength = 0;
        }
        
        public ActuatorStatusSegment(ushort datalength, SegmentEncryption encryption)
        {
            SegmentDataLength = datalength;
            SegmentEncryption = encryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 0;
            WriteReadProtectionKeyLength = 0;
        }
    }

    [Serializable]
    public class CardLinkSegment : DataSegment
    {
        /// <summary>
        /// 192 bytes by default; both constructors leave the key length at zero.
        /// </summary>
        public CardLinkSegment()
        {
            ReadOnlyLength = 0;
            SegmentDataLength = 192;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;            
        }
        
        public CardLinkSegment(ushort datalength, SegmentEncryption encryption)
        {
            ReadOnlyLength = 0;
            SegmentDataLength = datalength;
            SegmentEncryption = encryption;
            IsWholeSegmentReadOnly = false;
        }
    }

    [Serializable]
    public class AdvantIDSegment : DataSegment
    {
        /// <summary>
        /// All 8 bytes are read-only because ReadOnlyLength copies SegmentDataLength after it is
        /// set; a 16-bit CRC sits at address 6.
        /// </summary>
        public AdvantIDSegment()
        {
            SegmentDataLength = 8;
            SegmentEncryption = SegmentEncryption.TripleDesEncryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = SegmentDataLength;
            WriteReadProtectionKeyLength = 0;
            
            CrcAdress = 6;
            CrcType = CrcType.Crc16Bit;
        }
    }

    [Serializable]
    public class IdentificationSegment : DataSegment
    {
        /// <summary>
        /// Setting the stamp also sets WriteReadProtectionKeyLength to its byte count, so a 4-byte
        /// stamp gives 4; assigning null throws on Count.
        /// </summary>
        [XmlIgnore]
        public override List<byte> StampData
        {
            get { return _StampData; }
            set
            {
                _StampData = value;
                WriteReadProtectionKeyLength = (ushort)_StampData.Count;
            }
        }

        private List<byte> _StampData;
        
        /// <summary>
        /// Setting the length also sets ReadOnlyLength to it, so the whole data part is read-only;
        /// the constructors' explicit ReadOnlyLength assignment repeats this.
        /// </summary>
        [XmlIgnore]
        public override ushort SegmentDataLength
        {
            get { return _SegmentDataLength; }
            set
            {
                _SegmentDataLength = value;
                ReadOnlyLength = _SegmentDataLength;
            }
        }

        private ushort _SegmentDataLength;

        public IdentificationSegment()
        {
            SegmentDataLength = 37;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = SegmentDataLength;
            WriteReadProtectionKeyLength = 0;
        }
        
        public IdentificationSegment(ushort datalength, SegmentEncryption encryption)
        {
            SegmentDataLength = datalength;
            SegmentEncryption = encryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = SegmentDataLength;
            WriteReadProtectionKeyLength = 0;
        }
    }

    [Serializable]
    public class KGHSegment : DataSegment
    {
        /// <summary>
        /// Same coupling as in IdentificationSegment: assigning a stamp replaces the preset key
        /// length of 4 with the stamp's count, for example 2 for a 2-byte stamp.
        /// </summary>
        [XmlIgnore]
        public override List<byte> StampData
        {
            get { return _StampData; }
            set
            {
                _StampData = value;
                WriteReadProtectionKeyLength = (ushort)_StampData.Count;
            }
        }

        private List<byte> _StampData;
        
        /// <summary>
        /// Presets 3 data bytes, 4 read-only, a 4-byte key, and an 8-bit CRC at address 3 with all
        /// CRC flags on.
        /// </summary>
        public KGHSegment()
        {
            SegmentDataLength = 3;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 4;
            WriteReadProtectionKeyLength = 4;

            CrcAdress = 3;
            CrcType = CrcType.Crc8Bit;
            CrcFlagsPrime = CrcFlagsPrime.AllOn;
        }
    }

    [Serializable]
    public class XamSegment : BaseSegmentType
    {
        public bool IsOrganisationLevelEnabled { get; set; }

        public XamSegment()
        {
        }

        /// <summary>
        /// Writes only the flag as 1 or 0, the stamp count byte and the stamp bytes, with no header
        /// of its own.
        /// </summary>
        public override List<byte> Serialize()
        {
            var result = new List<byte>
            {
                (byte) (this.IsOrganisationLevelEnabled ? 1 : 0),
                (byte) this.StampData.Count,
            };
            result.AddRange(this.StampData);
            return result;
        }
    }
}

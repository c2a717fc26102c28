/*
 * Describes one part of a subdivided segment by offset, length and the segment class that lays out
 * that part. The class is held twice, as a System.Type and as a SubDividedSegmentPartType value.
 * Each setter rewrites the other's backing field, so the two stay in step. XmlSerializer ignores
 * SegmentType and writes only the enum; on load, the enum setter restores the Type from it.
 */
using System;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO.Configurations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class SegmentPart
    {
        /// <summary>
        /// These two fields change only together, through the two setters below.
        /// </summary>
        private Type _SegmentType;
        private SubDividedSegmentPartType _SubDividedSegmentPartType;

        /// <summary>
        /// Plain stored values; this class does not relate them to the segment size.
        /// </summary>
        public UInt16 Offset { get; set; }
        public UInt32 Length { get; set; }

        /// <summary>
        /// Maps by exact Type equality. Subclasses of a listed type, unlisted classes such as
        /// SubDividedSegment, and null all map to the DataSegment value, while the field keeps the
        /// given Type. After an XML round trip such a part returns as typeof(DataSegment): setting
        /// typeof(CustomIdentificationSegment), for example, reads back as DataSegment once
        /// reloaded.
        /// </summary>
        [XmlIgnore]
        public Type SegmentType
        {
            get => _SegmentType;
            set
            {
                _SegmentType = value;
                // Fallback used when no branch below matches.
                var temp = SubDividedSegmentPartType.DataSegment;
                if (value == typeof(ActuatorStatusSegment))
                {
                    temp = SubDividedSegmentPartType.ActuatorStatusSegment;
                } 
                else if (_SegmentType == typeof(AdvantIDSegment))
                {
                    temp = SubDividedSegmentPartType.AdvantidSegment;
                }
                else if (_SegmentType == typeof(CardLinkSegment))
                {
                    temp = SubDividedSegmentPartType.CardlinkSegment;
                }
                else if (_SegmentType == typeof(LockerLockSegment))
                {
                    temp = SubDividedSegmentPartType.LockerlockSegment;
                }
                else if (_SegmentType == typeof(FreeSelectionSegment))
                {
                    temp = SubDividedSegmentPartType.FreeSelectionSegment;
                }
                else if (_SegmentType == typeof(OSSSegment))
                {
                    temp = SubDividedSegmentPartType.OssSegment;
                }
                else if (_SegmentType == typeof(BiometricSegment))
                {
                    temp = SubDividedSegmentPartType.BiometricSegment;
                }
                else if (_SegmentType == typeof(TracebackSegment))
                {
                    temp = SubDividedSegmentPartType.TracebackSegment;
                }
                else if (_SegmentType == typeof(IdentificationSegment))
                {
                    temp = SubDividedSegmentPartType.IdentificationSegment;
                }
                else if (_SegmentType == typeof(KGHSegment))
                {
                    temp = SubDividedSegmentPartType.KghSegment;
                }
                else if (_SegmentType == typeof(DataSegment))
                {
                    temp = SubDividedSegmentPartType.DataSegment;
                }

                // Assigned after the whole chain, so the enum field is rewritten on every set,
                // including a null Type.
                _SubDividedSegmentPartType = temp;
            }
        }

        public SubDividedSegmentPartType SubDividedSegmentPartType
        {
            get { return _SubDividedSegmentPartType; }
            set
            {
                _SubDividedSegmentPartType = value;
                // Each listed enum value maps back to one class. Any other value, including an
                // undefined cast number, falls to DataSegment.
                switch (_SubDividedSegmentPartType)
                {
                    case SubDividedSegmentPartType.ActuatorStatusSegment:
                        _SegmentType = typeof(ActuatorStatusSegment);
                        break;
                    case SubDividedSegmentPartType.AdvantidSegment:
                        _SegmentType = typeof(AdvantIDSegment);
                        break;
                    case SubDividedSegmentPartType.CardlinkSegment:
                        _SegmentType = typeof(CardLinkSegment);
                        break;
                    case SubDividedSegmentPartType.LockerlockSegment:
                        _SegmentType = typeof(LockerLockSegment);
                        break;
                    case SubDividedSegmentPartType.FreeSelectionSegment:
                        _SegmentType = typeof(FreeSelectionSegment);
                        break;
                    case SubDividedSegmentPartType.OssSegment:
                        _SegmentType = typeof(OSSSegment);
                        break;
                    case SubDividedSegmentPartType.BiometricSegment:
                        _SegmentType = typeof(BiometricSegment);
                        break;
                    case SubDividedSegmentPartType.TracebackSegment:
                        _SegmentType = typeof(TracebackSegment);
                        break;
                    case SubDividedSegmentPartType.IdentificationSegment:
                        _SegmentType = typeof(IdentificationSegment);
                        break;
                    case SubDividedSegmentPartType.KghSegment:
                        _SegmentType = typeof(KGHSegment);
                        break;
                    case SubDividedSegmentPartType.DataSegment:
                    default:
                        _SegmentType = typeof(DataSegment);
                        break;
                }
            }
        }
    }
}

/*
 * Holds the configuration of a custom identification segment. For each of three values (the CID,
 * the customer number and the PIN) it keeps a list of data snippets, a list of start/length index
 * ranges and an encoding choice. The constructor starts the data length at zero, with LEGIC
 * encryption and nothing read-only. The inherited DataSegment.Serialize writes only the base
 * header, StampData and Data, so none of the lists or encodings here enter that byte layout. All
 * lists start null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO.Configurations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class CustomIdentificationSegment : DataSegment
    {

        public CustomIdentificationSegment()
        {
            SegmentDataLength = 0;
            SegmentEncryption = SegmentEncryption.LegicEncryption;
            IsWholeSegmentReadOnly = false;
            ReadOnlyLength = 0;
            WriteReadProtectionKeyLength = 0;
        }

        /// <summary>
        /// Snippets that supply the CID bytes, each with a start and length and either manual bytes
        /// or a DataSource; null until assigned.
        /// </summary>
        private List<CustomIdentificationSnippet> _CidData;
        public List<CustomIdentificationSnippet> CidData
        {
            get
            {
                return _CidData;
            }
            set
            {
                _CidData = value;
            }
        }
        
        /// <summary>
        /// Start/length ranges without data content, kept separately from CidData; null until
        /// assigned.
        /// </summary>
        private List<CustomIdentificationSnippetBase> _CidIndexes;
        public List<CustomIdentificationSnippetBase> CidIndexes
        {
            get
            {
                return _CidIndexes;
            }
            set
            {
                _CidIndexes = value;
            }
        }

        private CustomIdentSegmentCidEnc _CidEncoding;
        public CustomIdentSegmentCidEnc CidEncoding
        {
            get
            {
                return _CidEncoding;
            }
            set
            {
                _CidEncoding = value;
            }
        }

        /// <summary>
        /// Same snippet, index and encoding pattern as the CID fields, here for the customer
        /// number.
        /// </summary>
        private List<CustomIdentificationSnippet> _CustomerNumberData;
        public List<CustomIdentificationSnippet> CustomerNumberData
        {
            get
            {
                return _CustomerNumberData;
            }
            set
            {
                _CustomerNumberData = value;
            }
        }

        private List<CustomIdentificationSnippetBase> _CustomerNumberIndexes;
        public List<CustomIdentificationSnippetBase> CustomerNumberIndexes
        {
            get
            {
                return _CustomerNumberIndexes;
            }
            set
            {
                _CustomerNumberIndexes = value;
            }
        }

        private CustomIdentSegmentCnEnc _CustomerNumberEncoding;
        public CustomIdentSegmentCnEnc CustomerNumberEncoding
        {
            get
            {
                return _CustomerNumberEncoding;
            }
            set
            {
                _CustomerNumberEncoding = value;
            }
        }

        /// <summary>
        /// Same pattern again, for the PIN.
        /// </summary>
        private List<CustomIdentificationSnippet> _PinData;
        public List<CustomIdentificationSnippet> PinData
        {
            get
            {
                return _PinData;
            }
            set
            {
                _PinData = value;
            }
        }

        private List<CustomIdentificationSnippetBase> _PinIndexes;
        public List<CustomIdentificationSnippetBase> PinIndexes
        {
            get
            {
                return _PinIndexes;
            }
            set
            {
                _PinIndexes = value;
            }
        }

        private CustomIdentSegmentPinEnc _PinEncoding;
        public CustomIdentSegmentPinEnc PinEncoding
        {
            get
            {
                return _PinEncoding;
            }
            set
            {
                _PinEncoding = value;
            }
        }

        /// <summary>
        /// Plain unsigned index values, unlike the start/length ranges above; null until assigned.
        /// </summary>
        private List<UInt32> _CustomInformationIndexes;
        public List<UInt32> CustomInformationIndexes
        {
            get
            {
                return _CustomInformationIndexes;
            }
            set
            {
                _CustomInformationIndexes = value;
            }
        }

        /// <summary>
        /// Plain stored integer; nothing in this class derives it from StampData.
        /// </summary>
        private int _StampLengthPrime;
        public int StampLengthPrime
        {
            get
            {
                return _StampLengthPrime;
            }
            set
            {
                _StampLengthPrime = value;
            }
        }

        /// <summary>
        /// Defaults to CustomIdentification. The property shares its name with its enum type, so
        /// inside this class SegmentType can mean either, depending on context.
        /// </summary>
        private SegmentType _SegmentType = SegmentType.CustomIdentification;
        public SegmentType SegmentType
        {
            get
            {
                return _SegmentType;
            }
            set
            {
                _SegmentType = value;
            }
        }
    }
}

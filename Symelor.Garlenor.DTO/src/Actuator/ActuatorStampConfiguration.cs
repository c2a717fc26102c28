using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents an actuator configuration container with general data that can be used independent from other data containers.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActuatorStampConfiguration
    {
        /// <summary>
        /// All the file ids below are single bytes in the segment stamp, so any id must fit in 0 to
        /// 255.
        /// </summary>
        private byte _CardLinkFileId;
        /// <summary>
        /// Gets or sets the file id of the Cardlink file which is written to the medium.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte CardLinkFileId
        {
            get { return _CardLinkFileId; }
            set { _CardLinkFileId = value; }
        }

        private byte _ActuatorStatusFileId;
        /// <summary>
        /// Gets or sets the file id of the actuator status file.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte ActuatorStatusFileId
        {
            get { return _ActuatorStatusFileId; }
            set { _ActuatorStatusFileId = value; }
        }

        private byte _IdentificationFileId;
        /// <summary>
        /// Gets or sets the file id of the identification file which is written to the medium.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte IdentificationFileId
        {
            get { return _IdentificationFileId; }
            set { _IdentificationFileId = value; }
        }
        
        private byte _TraceBackFileId;
        /// <summary>
        /// Gets or sets the file id of the trace back file which is written to the medium.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte TraceBackFileId
        {
            get { return _TraceBackFileId; }
            set { _TraceBackFileId = value; }
        }

        private byte _OssFileId;
        /// <summary>
        /// Gets or sets the file id of the OSS file which is written to the medium.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte OssFileId
        {
            get { return _OssFileId; }
            set { _OssFileId = value; }
        }

        private byte _FreeSelectionFileId;
        /// <summary>
        /// Gets or sets the file id of the free selection entries.
        /// </summary>
        /// <value>
        /// File-Id in Legic segment stamp.
        /// </value>
        [DataMember]
        public byte FreeSelectionFileId
        {
            get { return _FreeSelectionFileId; }
            set { _FreeSelectionFileId = value; }
        }

        /// <summary>
        /// 0xFFFF is the top of the ushort range; per the summary, read-only cardlinks use that
        /// value instead of a real offset.
        /// </summary>
        private ushort _CardLinkFileOffset;
        /// <summary>
        /// Gets or sets the offset (range from 0 to 0xFFFF) in the CONFIGURATION file where the CardLink file is stored.
        /// For Non-CESAM Cardlinks (Read Only) should always be FFFF
        /// </summary>
        /// <value>
        /// 2-byte integer, maximum offset of 0xFFFF.
        /// </value>
        [DataMember]
        public ushort CardLinkFileOffset
        {
            get { return _CardLinkFileOffset; }
            set { _CardLinkFileOffset = value; }
        }

        /// <summary>
        /// No length is enforced here despite the 40-byte limit, so callers must keep the array
        /// within it; a null array is also accepted.
        /// </summary>
        private byte[] _Stamp;
        /// <summary>
		/// Gets or sets the segment stamp (maximum 40 bytes).
		/// </summary>
		/// <value>
		/// 40 byte.
		/// </value>
        [DataMember]
		public byte[] Stamp
        {
            get { return _Stamp; }
            set { _Stamp = value; }
        }

        private LegicAdvantFileType _SupportedFileTypes;
        /// <summary>
        /// Gets or sets the file types that the actuator uses.
        /// </summary>
        [DataMember]
        public LegicAdvantFileType SupportedFileTypes
        {
            get { return _SupportedFileTypes; }
            set { _SupportedFileTypes = value; }
        }

        private IdentificationFileKind _IdentificationFileKind;
        /// <summary>
        /// Gets or sets the file kind that the actuator uses.
        /// </summary>
        [DataMember]
        public IdentificationFileKind IdentificationFileKind
        {
            get { return _IdentificationFileKind; }
            set { _IdentificationFileKind = value; }
        }
        
        /// <summary>
        /// When true, media are told apart by the stamp, so stamps must differ between media that
        /// need to be distinguished.
        /// </summary>
        private bool _UseStampAsSearchString;
        /// <summary>
        /// Gets or sets a value indicating whether the stamp is used for distinguishing between media.
        /// </summary>
        /// <value>
        ///  <c>true</c> if the media will be differed by evaluating the stamp and not the serial number; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool UseStampAsSearchString
        {
            get { return _UseStampAsSearchString; }
            set { _UseStampAsSearchString = value; }
        }

        private byte _SegmentNumber;
        /// <summary>
        /// Gets or sets the Legic segment number to which the CESAM entries refer to.
        /// </summary>
        /// <value>
        /// 1 byte segment number.
        /// </value>
        [DataMember]
        public byte SegmentNumber
        {
            get { return _SegmentNumber; }
            set { _SegmentNumber = value; }
        }

        /// <summary>
        /// Null and empty both mean that every CID index is enabled, so an empty array does not
        /// disable them all.
        /// </summary>
        private byte[] _CidIndexes;
        /// <summary>
        /// Gets or sets which CIDs are being evaluated depending from their entry index in the CESAM CID list.
        /// </summary>
        /// <value>
        /// byte[], if it is Null or empty all Cidindexes are enabled.
        /// </value>
         [DataMember]
        public byte[] CidIndexes
        {
            get { return _CidIndexes; }
            set { _CidIndexes = value; }
        }
    }
}

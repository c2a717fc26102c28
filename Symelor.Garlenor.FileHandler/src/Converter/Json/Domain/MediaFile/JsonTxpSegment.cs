/*
 * Describes a LEGIC segment on a transponder: structure type, stamp bytes, segment number, master
 * token zone, segment and medium types, encryption, function and organisation levels, and read and
 * write limits. The enum-like settings are strings that already hold enum member names, so an
 * untouched instance writes those names, and their setters store any text as given.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    [System.Serializable]
    internal class JsonTxpSegment
    {
        /// <summary>
        /// Not initialized, so the structure type starts at the enum's zero value, unlike
        /// JsonTxpClassic and JsonTxpDesFire, which fix their own.
        /// </summary>
        private TxpDataStructureType _StrutureType;
        private List<byte> _Stamp = new List<byte>();
        /// <summary>
        /// 255 is the largest byte value; a segment number reads 255 when none has been set.
        /// </summary>
        private byte _Number = 255;
        /// <summary>
        /// The full namespace is needed because the string property MasterTokenZone shares the
        /// enum's name and would be found first; the same applies to SegmentEncryption.
        /// </summary>
        private string _MasterTokenZone = Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.MasterTokenZone.NotActive.ToString();
        private string _SegmentType = LegicSegmentType.InformationRetail.ToString();
        private string _AMType = AuthorizationMediaType.Single.ToString();
        private string _SegmentEncryption = Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.SegmentEncryption.StandardSecurity.ToString();


        /// <summary>
        /// Sets two members to the values they would hold anyway, 0 and false.
        /// </summary>
        public JsonTxpSegment()
        {
            WriteReadConstraint = 0;
            IsOrganisationLevelEnabled = false;
        }

        [JsonProperty(Order = 8, PropertyName = "structureType")]
        public string StructureType { get => _StrutureType.ToString(); set => _StrutureType = value.ConvertToEnum<TxpDataStructureType>(); }

        [JsonProperty(Order = 9, PropertyName = "stamp")]
        public List<byte> Stamp { get => _Stamp; set => _Stamp = value; }

        [JsonProperty(Order = 10, PropertyName = "number")]
        public byte Number { get => _Number; set => _Number = value; }

        [JsonProperty(Order = 11, PropertyName = "masterTokenZone")]
        public string MasterTokenZone { get => _MasterTokenZone; set => _MasterTokenZone = value; }

        [JsonProperty(Order = 12, PropertyName = "segmentType")]
        public string SegmentType { get => _SegmentType; set => _SegmentType = value; }

        [JsonProperty(Order = 13, PropertyName = "amType")]
        public string AmType { get => _AMType; set => _AMType = value; }

        /// <summary>
        /// The key is the PropertyName text exactly as written; changing it changes the key that
        /// files must carry.
        /// </summary>
        [JsonProperty(Order = 14, PropertyName = "segmentEncrption")]
        public string SegmentEncryption { get => _SegmentEncryption; set => _SegmentEncryption = value; }

        [JsonProperty(Order = 15, PropertyName = "functionLevel")]
        public int FunctionLevel { get; set; }

        [JsonProperty(Order = 16, PropertyName = "isOrganisationLevelEnabled")]
        public bool IsOrganisationLevelEnabled { get; set; }

        [JsonProperty(Order = 17, PropertyName = "writeReadConstraint")]
        public ushort WriteReadConstraint { get; set; }

        [JsonProperty(Order = 18, PropertyName = "readOnlyLength")]
        public ushort ReadOnlyLength { get; set; }

        [JsonProperty(Order = 19, PropertyName = "isReadProtectionActive")]
        public bool IsReadProtectionActive { get; set; }

        [JsonProperty(Order = 20, PropertyName = "dataLength")]
        public ushort DataLength { get; set; }
    }
}

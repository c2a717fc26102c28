/*
 * Describes a Classic data structure on a transponder: application index and id, site key index
 * and key type, access conditions, memory block usage and the sectors used. The structure type is
 * held as an enum that defaults to Classic and is exchanged as its member name.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    [System.Serializable]
    internal class JsonTxpClassic
    {
        private TxpDataStructureType _StrutureType = TxpDataStructureType.Classic;
        private List<byte> _AccessConditions = new List<byte>();
        private List<byte> _SectorNumbers = new List<byte>();

        /// <summary>
        /// Without a PropertyName the key is the C# name "StructureType", unlike the camel-case
        /// keys of the other members.
        /// </summary>
        [JsonProperty(Order = 8)]
        public string StructureType { get => _StrutureType.ToString(); set => _StrutureType = value.ConvertToEnum<TxpDataStructureType>(); }

        [JsonProperty(Order = 9, PropertyName = "applicationIndex")]
        public int ApplicationIndex { get; set; }

        [JsonProperty(Order = 10, PropertyName = "applicationId")]
        public int ApplicationId { get; set; }

        [JsonProperty(Order = 11, PropertyName = "siteKeyIndex")]
        public int SiteKeyIndex { get; set; }

        [JsonProperty(Order = 12, PropertyName = "keyType")]
        public string KeyType { get; set; }

        /// <summary>
        /// The setter stores the given list itself, so later changes by the caller show up here; a
        /// new instance starts with an empty list.
        /// </summary>
        [JsonProperty(Order = 13, PropertyName = "accessConditions")]
        public List<byte> AccessConditions { get => _AccessConditions; set => _AccessConditions = value; }

        [JsonProperty(Order = 14, PropertyName = "memoryBlockUsage")]
        public int MemoryBlockUsage { get; set; }


        [JsonProperty(Order = 15, PropertyName = "sectorNumbers")]
        public List<byte> SectorNumbers { get => _SectorNumbers; set => _SectorNumbers = value; }
    }
}

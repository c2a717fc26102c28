/*
 * Describes a DesFire application file on a transponder: application settings and key count, then
 * one file's id, type, size, communication mode and the key indexes that guard each kind of
 * access. Structure type, file type and communication are held as enums and exchanged as strings.
 * Structure type defaults to DesFire, while file type and communication start at their enums' zero
 * value. The JSON keys run in Order 8 to 26.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    [System.Serializable]
    internal class JsonTxpDesFire
    {
        private TxpDataStructureType _StrutureType = TxpDataStructureType.DesFire;
        /// <summary>
        /// Converted to and from text by the FileType property, so the strings it accepts and
        /// writes are set by those conversion helpers; the same holds for the encryption type and
        /// Communication.
        /// </summary>
        private DesFireFileType _FileType;
        private EncryptionType _EncryptionType;

        /// <summary>
        /// Keyed "structureType" here, while JsonTxpClassic uses "StructureType".
        /// </summary>
        [JsonProperty(Order = 8, PropertyName = "structureType")]
        public string StructureType { get => _StrutureType.ToString(); set => _StrutureType = value.ConvertToEnum<TxpDataStructureType>(); }

        [JsonProperty(Order = 9, PropertyName = "applicationIndex")]
        public int ApplicationIndex { get; set; }

        [JsonProperty(Order = 10, PropertyName = "applicationId")]
        public int ApplicationId { get; set; }

        /// <summary>
        /// These four flags are false when the JSON omits them.
        /// </summary>
        [JsonProperty(Order = 11, PropertyName = "configurationChangeable")]
        public bool ConfigurationChangeable { get; set; }

        [JsonProperty(Order = 12, PropertyName = "createOrDeleteFilesWithoutAuthentication")]
        public bool CreateOrDeleteFilesWithoutAuthentication { get; set; }

        [JsonProperty(Order = 13, PropertyName = "directoryListWithoutAuthentication")]
        public bool DirectoryListWithoutAuthentication { get; set; }

        [JsonProperty(Order = 14, PropertyName = "allowMasterKeyChange")]
        public bool AllowMasterKeyChange { get; set; }

        [JsonProperty(Order = 15, PropertyName = "numberOfKeys")]
        public int NumberOfKeys { get; set; }

        /// <summary>
        /// Kept as raw text, with no enum conversion, unlike fileType and communication.
        /// </summary>
        [JsonProperty(Order = 16, PropertyName = "cryptoMode")]
        public string CryptoMode { get; set; }

        [JsonProperty(Order = 17, PropertyName = "fileId")]
        public int FileId { get; set; }

        [JsonProperty(Order = 18, PropertyName = "fileType")]
        public string FileType { get => _FileType.ConvertToString(); set => _FileType = value.ConvertToDesFireFileType(); }

        [JsonProperty(Order = 19, PropertyName = "siteKeyIndex")]
        public int SiteKeyIndex { get; set; }

        [JsonProperty(Order = 20, PropertyName = "keyType")]
        public string KeyType { get; set; }

        [JsonProperty(Order = 21, PropertyName = "fileSize")]
        public int FileSize { get; set; }

        [JsonProperty(Order = 22, PropertyName = "communication")]
        public string Communication { get => _EncryptionType.ConvertToString(); set => _EncryptionType = value.ConvertToEncryptionType(); }

        /// <summary>
        /// There are four separate key indexes, for read, write, read-write and changing access
        /// rights; each is 0 when absent.
        /// </summary>
        [JsonProperty(Order = 23, PropertyName = "readAccessKeyIndex")]
        public int ReadAccessKeyIndex { get; set; }

        [JsonProperty(Order = 24, PropertyName = "writeAccessKeyIndex")]
        public int WriteAccessKeyIndex { get; set; }

        [JsonProperty(Order = 25, PropertyName = "readWriteAccessKeyIndex")]
        public int ReadWriteAccessKeyIndex { get; set; }

        [JsonProperty(Order = 26, PropertyName = "changeAccessRightsKeyIndex")]
        public int ChangeAccessRightsKeyIndex { get; set; }

    }
}

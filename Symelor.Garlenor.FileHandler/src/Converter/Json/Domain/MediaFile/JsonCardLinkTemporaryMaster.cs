using System;
using Symelor.Garlenor.DTO.Enumerations;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    /// <summary>
    /// The json temporary master.
    /// </summary>
    internal class JsonCardLinkTemporaryMaster 
    {
        /// <summary>
        /// Gets or sets the type of the card link.
        /// </summary>
        /// <value>
        /// The type of the card link.
        /// </value>
        [JsonProperty(Order = 11, PropertyName = "cardLinkType")]
        public string CardLinkType { get; set; }

        /// <summary>
        /// Gets or sets the administration domain.
        /// </summary>
        /// <value>
        /// The administration domain.
        /// </value>
        [JsonProperty(Order = 12, PropertyName = "administrationDomain")]
        public byte AdministrationDomain { get; set; }

        /// <summary>
        /// Gets or sets the index of the validation.
        /// </summary>
        /// <value>
        /// The index of the validation.
        /// </value>
        [JsonProperty(Order = 13, PropertyName = "validationIndex")]
        public byte ValidationIndex { get; set; }

        /// <summary>
        /// Gets or sets the validation stamp.
        /// </summary>
        /// <value>
        /// The validation stamp.
        /// </value>
        [JsonProperty(Order = 14, PropertyName = "validationStamp")]       
        public DateTime ValidationStamp { get; set; }
    }
}

/*
 * Serves as the base for container applications: subclasses override ApplicationType to supply a
 * fixed tag, and this class keeps the validation option as an enum that defaults to
 * ValidationIndex.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpContainerApplication
    {
        private CardLinkValidationOption _CardLinkValidationOption = CardLinkValidationOption.ValidationIndex;

        /// <summary>
        /// No default is set here, so a base instance's application type stays null until it is set
        /// from within the assembly.
        /// </summary>
        [JsonProperty(Order = 9, PropertyName = "applicationType")]
        public virtual string ApplicationType { get; internal set; }

        /// <summary>
        /// Typed as object, so Json.NET writes whatever value is stored here by its runtime type.
        /// </summary>
        [JsonProperty(Order = 10, PropertyName = "data")]
        public virtual object Data { get; set; }

        [JsonProperty(Order = 11, PropertyName = "dataAddress")]
        public virtual int DataAddress { get; set; }

        [JsonProperty(Order = 12, PropertyName = "validationOption")]
        public virtual string ValidationOption { get => _CardLinkValidationOption.ToString(); set => _CardLinkValidationOption = value.ConvertToEnum<CardLinkValidationOption>(); }
    }
}

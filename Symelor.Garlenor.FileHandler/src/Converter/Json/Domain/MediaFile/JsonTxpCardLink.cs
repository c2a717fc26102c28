/*
 * Marks a container application as card link data, tags it "cardLink" and keeps its own validation
 * option.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{

    internal class JsonTxpCardLink : JsonTxpContainerApplication
    {
        private string _ApplicationType = "cardLink";
        /// <summary>
        /// Defaults to ValidationIndex, so an untouched instance writes validationOption as
        /// "ValidationIndex".
        /// </summary>
        private CardLinkValidationOption _CardLinkValidationOption = CardLinkValidationOption.ValidationIndex;

        [JsonProperty(Order = 9, PropertyName = "applicationType")]
        public override string ApplicationType { get => _ApplicationType; internal set => _ApplicationType = value; }

        [JsonProperty(Order = 10, PropertyName = "data")]
        public override object Data { get; set; }

        [JsonProperty(Order = 11, PropertyName = "dataAddress")]
        public override int DataAddress { get; set; }

        /// <summary>
        /// This override reads and writes this class's own field and leaves the base class field
        /// untouched for card link instances; the value is held as an enum and turned back into its
        /// member name on output.
        /// </summary>
        [JsonProperty(Order = 12, PropertyName = "validationOption")]
        public override string ValidationOption { get => _CardLinkValidationOption.ToString(); set => _CardLinkValidationOption = value.ConvertToEnum<CardLinkValidationOption>(); }
    }
}

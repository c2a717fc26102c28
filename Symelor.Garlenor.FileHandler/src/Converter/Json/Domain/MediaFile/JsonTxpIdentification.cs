/*
 * Marks a container application as identification data: ApplicationType defaults to
 * "identification", while Data, DataAddress and the inherited validationOption keep the base class
 * behavior.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpIdentification : JsonTxpContainerApplication
    {
        private string _ApplicationType = "identification";

        [JsonProperty(Order = 9, PropertyName = "applicationType")]
        public override string ApplicationType { get => _ApplicationType; internal set => _ApplicationType = value; }

        /// <summary>
        /// Whatever is assigned here is written by its runtime type.
        /// </summary>
        [JsonProperty(Order = 10, PropertyName = "data")]
        public override object Data { get; set; }

        [JsonProperty(Order = 11, PropertyName = "dataAddress")]
        public override int DataAddress { get; set; }
    }
}

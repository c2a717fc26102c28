/*
 * Marks a container application as trace-back data: ApplicationType defaults to "traceBack", while
 * Data, DataAddress and the inherited validationOption keep the base class behavior.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpTraceBack : JsonTxpContainerApplication
    {
        private string _ApplicationType = "traceBack";

        [JsonProperty(Order = 9, PropertyName = "applicationType")]
        public override string ApplicationType { get => _ApplicationType; internal set => _ApplicationType = value; }

        [JsonProperty(Order = 10, PropertyName = "data")]
        public override object Data { get; set; }

        [JsonProperty(Order = 11, PropertyName = "dataAddress")]
        public override int DataAddress { get; set; }
    }
}

/*
 * Marks a container application as actuator status data: ApplicationType defaults to
 * "actuatorStatus", while Data, DataAddress and the inherited validationOption behave as in the
 * base class.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpActuatorStatus : JsonTxpContainerApplication
    {
        private string _ApplicationType = "actuatorStatus";

        [JsonProperty(Order = 9, PropertyName = "applicationType")]
        public override string ApplicationType { get => _ApplicationType; internal set => _ApplicationType = value; }

        [JsonProperty(Order = 10, PropertyName = "data")]
        public override object Data { get; set; }

        [JsonProperty(Order = 11, PropertyName = "dataAddress")]
        public override int DataAddress { get; set; }
    }
}

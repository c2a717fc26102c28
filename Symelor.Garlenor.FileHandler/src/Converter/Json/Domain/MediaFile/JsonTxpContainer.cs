/*
 * Pairs a structure description with the list of applications in the container; the structure is
 * typed as object, so any structure class serializes by its runtime members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    [System.Serializable]
    internal class JsonTxpContainer
    {
        [JsonProperty(Order = 6, PropertyName = "structure")]
        public object Structure { get; set; }

        [JsonProperty(Order = 7, PropertyName = "data")]
        public List<JsonTxpContainerApplication> Data { get; set; }
    }
}

/*
 * Describes a transponder by its RF standard and technology as text, plus the containers it holds,
 * each with a structure and applications.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTransponder
    {
        [JsonProperty(Order = 3)]
        public string rfStandard { get; set; }

        [JsonProperty(Order = 4)]
        public string technology { get; set; }

        [JsonProperty(Order = 5)]
        public List<JsonTxpContainer> containers { get; set; }
    }
}

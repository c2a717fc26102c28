/*
 * Wraps a card identifier as a list of bytes under the JSON key "cid".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{

    internal class JsonIdentification
    {
        [JsonProperty(Order = 1, PropertyName = "cid")]
        public List<byte> CardId { get; set; }
    }
}

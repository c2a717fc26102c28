/*
 * Describes one blacklist service block inside a card link service: a service function code, a uid
 * as a list of bytes, and validation and site key indexes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{

    internal class JsonBlacklistServiceBlock
    {
        [JsonProperty(Order = 11, PropertyName = "serviceFunction")]
        public byte ServiceFunction { get; set; }

        /// <summary>
        /// A List&lt;byte&gt; is written as an array of numbers, one per byte.
        /// </summary>
        [JsonProperty(Order = 12, PropertyName = "uid")]
        public List<byte> Uid { get; set; }

        [JsonProperty(Order = 13, PropertyName = "validationIndex")]
        public byte ValidationIndex { get; set; }

        [JsonProperty(Order = 14, PropertyName = "siteKeyIndex")]
        public byte SiteKeyIndex { get; set; }
    }
}

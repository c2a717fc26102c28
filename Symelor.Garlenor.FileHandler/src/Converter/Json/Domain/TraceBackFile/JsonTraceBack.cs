using System.Collections.Generic;
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.TraceBackFile
{
    /// <summary>
    /// A json file for TraceBack.
    /// </summary>
    internal class JsonTraceBack : JsonFile
    {
        /// <summary>
        /// Order 3 puts the entries after meta and header, which the base class orders as 1 and 2.
        /// </summary>
        [JsonProperty(Order = 3)]
        public List<JsonTraceBackEntry> traceBacks { get; set;}

    }
}

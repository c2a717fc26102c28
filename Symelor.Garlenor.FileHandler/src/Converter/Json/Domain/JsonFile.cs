using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain
{
    /// <summary>
    /// the json file class.
    /// </summary>
    internal class JsonFile
    {
        /// <summary>
        /// Gets or sets the metadata of the file.
        /// </summary>
        /// <value>
        /// The file metadata.
        /// </value>
        [JsonProperty(Order = 1)]
        public Meta meta { get; set; }

        /// <summary>
        /// Gets or sets the header information of the file.
        /// </summary>
        /// <value>
        /// The header information of the file.
        /// </value>
        [JsonProperty(Order = 2)]
        public JsonHeader header { get; set; }
    }
}

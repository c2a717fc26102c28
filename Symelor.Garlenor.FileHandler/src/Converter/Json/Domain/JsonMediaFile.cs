/*
 * Root object of a media JSON file: Newtonsoft writes the meta block first under "meta", then the
 * transponder list under "transponders", as the Order values fix.
 */
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain
{
    internal class JsonMediaFile 
    {
        [JsonProperty(Order = 1, PropertyName = "meta")]
        public Meta Meta { get; set; }

        /// <summary>
        /// Gets or sets the transponders.
        /// </summary>
        [JsonProperty(Order = 2, PropertyName = "transponders")]
        public List<JsonTransponder> Transponders { get; set; }

    }
}

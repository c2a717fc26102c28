/*
 * One group right of a card link: just the group number it grants.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpCardLinkGroupRight
    {
        [JsonProperty(Order = 1, PropertyName = "groupNumber")]
        public int GroupNumber { get; set; }
    }
}

/*
 * Describes one single right on a card link: a group or door number with its time profile, plus
 * office-mode and privacy-overwrite flags. The reservation right repeats these four fields and
 * adds a start and end time.
 */
using Newtonsoft.Json;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpCardLinkSingleRight
    {
        [JsonProperty(Order = 1, PropertyName = "groupOrDoorNumber")]
        public int GroupOrDoorNumber { get; set; }

        [JsonProperty(Order = 2, PropertyName = "timeProfileNumber")]
        public int TimeProfileNumber { get; set; }

        [JsonProperty(Order = 3, PropertyName = "officeModeEnabled")]
        public bool OfficeModeEnabled { get; set; }

        [JsonProperty(Order = 4, PropertyName = "privacyOverwriteEnabled")]
        public bool PrivacyOverwriteEnabled { get; set; }
    }
}

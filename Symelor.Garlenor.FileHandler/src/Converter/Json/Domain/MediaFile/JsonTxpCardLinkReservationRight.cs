/*
 * Describes one reservation right on a card link: a group or door number, a time profile,
 * office-mode and privacy-overwrite flags, and the window between its start and end.
 */
using Newtonsoft.Json;
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonTxpCardLinkReservationRight
    {
        [JsonProperty(Order = 1, PropertyName = "groupOrDoorNumber")]
        public int GroupOrDoorNumber { get; set; }

        [JsonProperty(Order = 2, PropertyName = "timeProfileNumber")]
        public int TimeProfileNumber { get; set; }

        [JsonProperty(Order = 3, PropertyName = "officeModeEnabled")]
        public bool OfficeModeEnabled { get; set; }

        [JsonProperty(Order = 4, PropertyName = "privacyOverwriteEnabled")]
        public bool PrivacyOverwriteEnabled { get; set; }

        /// <summary>
        /// Both times are plain DateTime values; this class does not check that the start comes
        /// before the end.
        /// </summary>
        [JsonProperty(Order = 5, PropertyName = "startDateTime")]
        public DateTime StartDateTime { get; set; }

        [JsonProperty(Order = 6, PropertyName = "endDateTime")]
        public DateTime EndDateTime { get; set; }
    }
}

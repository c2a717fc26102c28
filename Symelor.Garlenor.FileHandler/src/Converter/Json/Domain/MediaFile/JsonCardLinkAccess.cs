/*
 * Holds the access part of a card link on a medium: link type, administration domain, validation
 * index and stamp, a trace-back switch, and three lists of rights. Group rights name only a group;
 * single rights add a time profile and office-mode and privacy flags; reservation rights add a
 * start and end time on top of those.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonCardLinkAccess
    {
        [JsonProperty(Order = 11, PropertyName = "cardLinkType")]
        public string CardLinkType { get; set; }

        [JsonProperty(Order = 12, PropertyName = "administrationDomain")]
        public byte AdministrationDomain { get; set; }

        [JsonProperty(Order = 13, PropertyName = "validationIndex")]
        public byte ValidationIndex { get; set; }

        [JsonProperty(Order = 14, PropertyName = "validationStamp")]
        public DateTime ValidationStamp { get; set; }

        [JsonProperty(Order = 15, PropertyName = "mediaTraceBackEnabled")]
        public bool MediaTraceBackEnabled { get; set; }

        /// <summary>
        /// The rights lists are public fields that start as empty lists, so a new instance writes
        /// empty arrays rather than null.
        /// </summary>
        [JsonProperty(Order = 16, PropertyName = "groupRights")]
        public List<JsonTxpCardLinkGroupRight> GroupRights = new List<JsonTxpCardLinkGroupRight>();

        [JsonProperty(Order = 17, PropertyName = "singleRights")]
        public List<JsonTxpCardLinkSingleRight> SingleRights = new List<JsonTxpCardLinkSingleRight>();

        [JsonProperty(Order = 18, PropertyName = "reservationRights")]
        public List<JsonTxpCardLinkReservationRight> ReservationRights = new List<JsonTxpCardLinkReservationRight>();
    }
}

/*
 * Describes one trace-back event stored on a medium: its time, administration domain, door number
 * and event code.
 */
using Newtonsoft.Json;
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonMediaTraceBackEntry
    {
        [JsonProperty(Order = 1, PropertyName = "eventDateTime")]
        public DateTime EvenDateTime { get; set; }

        [JsonProperty(Order = 2, PropertyName = "administrationDomain")]
        public byte AdministrationDomain { get; set; }

        [JsonProperty(Order = 3, PropertyName = "doorNumber")]
        public int DoorNumber { get; set; }

        /// <summary>
        /// The event code is a raw byte from 0 to 255, with no enum mapping here.
        /// </summary>
        [JsonProperty(Order = 4, PropertyName = "eventCode")]
        public byte EventCode { get; set; }

    }
}

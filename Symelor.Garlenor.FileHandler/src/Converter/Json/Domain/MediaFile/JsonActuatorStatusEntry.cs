/*
 * Describes one actuator status event read from a medium: when it happened, in which
 * administration domain and door, and whether trace-back storage is full or the battery is low.
 */
using Newtonsoft.Json;
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile
{
    internal class JsonActuatorStatusEntry
    {
        /// <summary>
        /// The JSON key comes from PropertyName, so renaming the C# property leaves the file format
        /// unchanged.
        /// </summary>
        [JsonProperty(Order = 1, PropertyName = "eventDateTime")]
        public DateTime EvenDateTime { get; set; }

        [JsonProperty(Order = 2, PropertyName = "administrationDomain")]
        public byte AdministrationDomain { get; set; }

        [JsonProperty(Order = 3, PropertyName = "doorNumber")]
        public int DoorNumber { get; set; }

        [JsonProperty(Order = 4, PropertyName = "isTraceBackFull")]
        public bool IsTraceBackFull { get; set; }

        [JsonProperty(Order = 5, PropertyName = "isBatteryLow")]
        public bool IsBatteryLow { get; set; }
    }
}

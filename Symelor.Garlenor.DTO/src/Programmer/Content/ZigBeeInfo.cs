using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Handles information about zigbee parameters.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ZigBeeInfo
    {
        /// <summary>
        /// Gets/Sets the zigbee module firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets/Sets the zigbee module serial number.
        /// </summary>
        public string SerialNumber { get; set; }
         /// <summary>
        /// Gets/Sets the zigbee network status.
        /// </summary>
        public ZigBeeNetworkStatus JoinStatus { get; set; }

        /// <summary>
        /// Gets/Sets the zigbee module channel number (0-63).
        /// </summary>
        public byte ZigBeeChannel { get; set; }

        /// <summary>
        /// Gets/Sets the receiver strength of the zigbee module (-127-127).
        /// </summary>
        public sbyte Rssi { get; set; }

        /// <summary>
        /// Gets/Sets the link quality (diagnostic) of the zigbee module (1-255).
        /// </summary>
        public byte Lqi { get; set; }
    }
}

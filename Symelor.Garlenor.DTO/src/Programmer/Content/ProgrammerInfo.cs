using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Handles information about the connected programmer.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProgrammerInfo
    {
        /// <summary>
        /// Gets/Sets the firmware version of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets/Sets the firmware checksum of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ushort FirmwareChecksum { get; set; }

        /// <summary>
        /// Gets/Sets the total memory size of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ulong TotalMemorySize { get; set; }

        /// <summary>
        /// Gets/Sets the used memory size of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ulong UsedMemorySize { get; set; }

        /// <summary>
        /// Gets/Sets the serial number of the programmer.
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets/Sets the uid of the programmer.
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public string Uid { get; set; }

        /// <summary>
        /// Gets/Sets the activated technologies of the programmer.
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public List<CompatibilityAttribute> ActivatedTechnologies { get; set; }

        /// <summary>
        /// Gets/Sets the battery level of the actuator.
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte BatteryLevel { get; set; }
    }
}

using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the 'Bluetooth Configuration' of the Actuator 
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorBluetoothConfiguration
    {
        /// <summary>
        /// If activated, bluetooth scan delay will be extended; value is in seconds
        /// </summary>
        /// <remarks>
        /// Value range 1...65535; set null if optional
        /// </remarks>
        [PD1460Compatible]
        [DataMember]
        public ushort? BluetoothScanDuration { get; set; }

        /// <summary>
        /// Used for 'survey on-off transitions'; bluetooth scan delay needs a minimum value; value is in seconds
        /// </summary>
        /// <remarks>
        /// Value range 1...65535; set null if optional
        /// </remarks>
        [PD1460Compatible]
        [DataMember]
        public ushort? BluetoothMinimumScanDuration { get; set; }

        /// <summary>
        /// If activated, rssi filtering will be active; value is decibel-milliwatt (dBm)
        /// </summary>
        /// <remarks>
        /// Value range -127...+20 (section 3.46, Versionshistorie.docx); set null if optional
        /// </remarks>
        [PD1460Compatible]
        [DataMember]
        public sbyte? MinimumRssiForFiltering { get; set; }

        /// <summary>
        /// Options for RSSI Filtering
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public BluetoothRssiSelection RssiSelection { get; set; }

        /// <summary>
        /// If activated, optional filtering through xyz will be active (currently not declared, additional array to DTO may be required)
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public BluetoothFilteringFlags? OptionalFilteringFlags { get; set; }

        /// <summary>
        /// Defines the transmission power level; value is decibel-milliwatt (dBm)
        /// </summary>
        /// <remarks>
        /// Value range -127...+20 (section 3.46, Versionshistorie.docx); set null if optional
        /// </remarks>
        [PD1460Compatible]
        [DataMember]
        public sbyte? TxPowerLevel { get; set; }

        /// <summary>
        /// Defines the technology priority; set null if not used
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public BluetoothCommunicationTechnologyPriority? CommunicationTechnologyPriority { get; set; }

        /// <summary>
        /// Defines if bluetooth functionality and its behavior is used
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public BluetoothRoleBitmap? BluetoothRoleBitmap { get; set; }
    }
}

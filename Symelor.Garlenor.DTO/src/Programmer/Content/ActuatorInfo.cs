using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Snapshot of one actuator as read by the programmer. SerialNumber and Guid identify the
    /// device, and ActuatorId is unique only within its key plan, while KeyPlanId is unique only
    /// within a site key. ConfigurationHash lets a later update detect that the configuration
    /// changed after the file was created. Updates must come from the programming master whose Uid
    /// is stored here. The nullable battery type and quantity stay null until they have been read
    /// on DeviceOpen or reset. Local time is UTC plus UtcOffset, so an offset of zero means local
    /// time equals UTC. The fixed DST start and end apply only when the site key sets DST to fixed
    /// mode and are otherwise null. The rule-based start and end depend on the year.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActuatorInfo
    {
        /// <summary>
        /// Identifies the device type
        /// </summary>
        public ushort DeviceId { get; set; }

        /// <summary>
        /// Serial number of the actuator
        /// </summary>
        public uint SerialNumber { get; set; }

        /// <summary>
        /// Actuator guid
        /// </summary>
        public Guid? Guid { get; set; }

        /// <summary>
        /// Actuator name as string
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the key plan
        /// </summary>
        public string KeyPlanName { get; set; }

        /// <summary>
        /// Unique number within a key plan.
        /// </summary>
        public ushort ActuatorId { get; set; }

        /// <summary>
        /// Unique number within a site key
        /// </summary>
        public ushort KeyPlanId { get; set; }

        /// <summary>
        /// Hash number of actuators configuration, 
        /// to ensure that actuator configuration has not been changed since
        /// this file has been created
        /// </summary>
        public int ConfigurationHash { get; set; }

        /// <summary>
        /// Actuators must be updated by the same programming master that created the actuators
        /// configuration file.
        /// </summary>
        public MifareUid ProgrammingMasterUid { get; set; }

        /// <summary>
        /// Version number of firmware as string - Major.Minor.Revision
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Access level - Standard or Advance
        /// Values from 0 .. 1
        /// </summary>
        public ActuatorAccessLevel AccessLevel { get; set; }

        /// <summary>
        /// ZigBee or WorldSpan...
        /// </summary>
        public AdditionalFeature InfoData { get; set; }

        /// <summary>
        /// Actuator battery info:
        /// State of charge (in %)
        /// Remaining time for one push button operation
        /// Average number of daily push-button operations.
        ///   Rule: NbrOfTokenOperationsPerDay > OperationsPerDayLowerLimit => StateOfCharge = 100%
        /// BatteryReplacementsRequired 
        /// </summary>
        public ActuatorBatteryInfo BatteryInfo { get; set; }

        /// <summary>
        // Type of battery - retrieved on DeviceOpen or reset.
        /// </summary>
        public BatteryType? BatteryType { get; set; }

        /// <summary>
        // Quantity of batteries inserted in the actuator.
        // Retrieved on DeviceOpen or reset.
        /// </summary>
        public byte? BatteryQuantity { get; set; }
        
        /// <summary>
        /// True, if actuator firmware supports time.
        /// </summary>
        public bool IsTimeSupported { get; set; }

        /// <summary>
        /// Indicates whether actuator internal clock runs (should always be true).
        /// </summary>
        public bool IsClockRunning { get; set; }

        /// <summary>
		/// Actuator local time = UTC + UtcOffset
        /// </summary>
        public short UtcOffset { get; set; }

		/// <summary>
		/// The current clock of the connected actuator
		/// </summary>
		public TimeStamp CurrentActuatorClock { get; set; }

		/// <summary>
		/// The current clock of the programmer
		/// </summary>
		public TimeStamp CurrentProgrammerClock { get; set; }

        /// <summary>
        /// Time regions have dast.
        /// </summary>
        public DaylightSavingTimeType DaylightSavingTimeMode { get; set; }

        /// <summary>
        /// DST start rule, dependent on year
        /// </summary>
        public DaylightSavingTimeRule DaylightSavingTimeRuleStart { get; set; }

        /// <summary>
        /// DST end rule, dependent on year
        /// </summary>
        public DaylightSavingTimeRule DaylightSavingTimeRuleEnd { get; set; }

        /// <summary>
        /// Fixed start time used if DST is set to fixed mode by site key.
        /// </summary>
        public TimeStamp? DaylightSavingTimeFixedStart { get; set; }

        /// <summary>
        /// Fixed end time used if DST is set to fixed mode by site key.
        /// </summary>
        public TimeStamp? DaylightSavingTimeFixedEnd { get; set; }
    }
}

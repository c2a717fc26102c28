namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// Defines the kind of information requested from the actuator.
    /// </summary>
    internal enum ActuatorInfoType
    {
        DeviceId = 0,
        SecurityLevel = 1,
        FirmwareVersion = 2,
        Checksum = 3,
        BatteryLevel = 4,
        DoorNumber = 5,
        AdministrationArea = 6,
        AccessMode = 7,
        /// <summary>
        /// Memory-size kinds use values 32 to 34, apart from the others. They are sent as a payload
        /// byte, so values must not be renumbered.
        /// </summary>
        InternalMemorySize = 33,
        ExternalMemorySize = 34,
        FabricationMemorySize = 32
    }
}

namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result codes for actuator access service.
    /// </summary>
    internal enum ActuatorAccessResult : byte
    {
        /// <summary>
        /// The nonzero values reappear as the low byte of the 0xD0 group in CommandResult.
        /// </summary>
        Successful = 0x00,
        InvalidCommand = 0x01,
        InvalidParameter = 0x02,
        AccessDenied = 0x03,
        LowBattery = 0x13,
        InvalidValues = 0xff
    }
}

namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Defines result codes for remote firmware update of an actuator.  
    /// </summary>
    internal enum RemoteFirmwareUpdateResult : byte
    {
        /// <summary>
        /// Nonzero values map to 0x10000000 plus the byte.
        /// </summary>
        Successful = 0x00,
        FileNotFound = 0x01,
        ActuatorNotIniReseted = 0x02,
        BatteryLow = 0x03,
        BadVersion = 0x04,
        CommunicationError = 0x05,
        UnspecifiedError = 0x06 
    }
}

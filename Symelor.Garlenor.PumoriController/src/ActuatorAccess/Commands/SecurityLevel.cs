namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// Defines the security level reported by the actuator.
    /// </summary>
    internal enum SecurityLevel : byte
    {
        /// <summary>
        /// Cast straight from a response byte. Bytes other than 0, 64 and 128 give unnamed values.
        /// </summary>
        None = 0,
        Master = 64,
        Administrator = 128
    }
}

namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// Defines the memory area of the actuator.
    /// </summary>
    internal enum MemoryType
    {
        /// <summary>
        /// Sent as payload byte 1 of a dump request, so the values are fixed.
        /// </summary>
        Internal = 0,
        External = 1,
        Fabrication = 2
    }
}

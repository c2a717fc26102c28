namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// An interface for all actuator commands.
    /// </summary>
    internal interface IActuatorCommand
    {
        /// <summary>
        /// Raw bytes sent to the actuator, starting with the command code.
        /// </summary>
        byte[] Payload { get; }
        /// <summary>
        /// Per-command wait. Dump uses 4000, info and frame length use 1000.
        /// </summary>
        int Timeout { get; }

        void SetReceivedData(byte[] receivedData);
    }
}

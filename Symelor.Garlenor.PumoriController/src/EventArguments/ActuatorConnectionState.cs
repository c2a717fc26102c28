namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Indicates whether an actuator is connected or disconnected.
    /// </summary>
    public enum ActuatorConnectionState
    {
        /// <summary>
        /// The actuator is disconnected.
        /// </summary>
        Disconnected,

        /// <summary>
        /// The actuator is connected.
        /// </summary>
        Connected
    }
}

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Defines the current step of an update.
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// Implicit values 0 to 4 follow the order of the update steps.
        /// </summary>
        Preparation,
        Firmware,
        Restarting,
        Languages,
        Images
    }
}

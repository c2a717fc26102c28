namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Results of actuator file download operation.
    /// </summary>
    public enum ActuatorFileDownloadResult
    {
        /// <summary>
        /// File to be downloaded is new unknown file for programming adapter.
        /// </summary>
        NewFile,

        /// <summary>
        /// File to be downloaded is already existing file for programming adapter.
        /// </summary>
        OverwriteFile,

        /// <summary>
        /// Downloaded file is invalid.
        /// </summary>
        Invalid,

        /// <summary>
        /// File to be downloaded failed its validation.
        /// </summary>
        ValidationFailed
    }
}

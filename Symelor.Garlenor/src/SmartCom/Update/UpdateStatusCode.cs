namespace Symelor.Garlenor.SmartCom.Update
{
    #region UpdateStatusCode
    /// <summary>
    /// This code indicates the exit cause of the update process.
    /// </summary>
    public enum UpdateStatusCode
    {
        /// <summary>
        /// Update has been finished successfully
        /// </summary>
        Ok,

        /// <summary>
        /// A PD file could not be found
        /// </summary>
        PdNotFound,

        /// <summary>
        /// Reported when the update stalls waiting on the peer. Callers may compare codes by
        /// position, so new members go at the end.
        /// </summary>
        TimeOut,

        /// <summary>
        /// User cancelled the update process
        /// </summary>
        UserCancelled,

        /// <summary>
        /// Programmer firmware is aborting
        /// </summary>
        PeerAbort,

        /// <summary>
        /// Device driver failure
        /// </summary>
        DriverError,

        /// <summary>
        /// Connected firmware is too old or too new for update
        /// </summary>
        IncompatibleFirmware,

        /// <summary>
        /// Names of the codes as the update plug-in reads them
        /// </summary>
        UpdateSuccessful = Ok,
        CommunicationError = TimeOut,
        WrongProgrammerFirmware = IncompatibleFirmware
    }
    #endregion
}

namespace Symelor.Shared.Communication.BatchProcessing
{
    /// <summary>
    /// Chooses whether a task waits for each response before sending the next command.
    /// </summary>
    public enum ProcessType
    {
        ProcessOneAndWaitForItsResponse,
        ProcessAndForget,
        ProcessAllBeforeWaitForResponse,

        /// <summary>
        /// Other name of ProcessOneAndWaitForItsResponse, as callers use it.
        /// </summary>
        Serial = ProcessOneAndWaitForItsResponse
    }
}

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Defines an action that was performed on the job queue.
    /// </summary>
    public enum JobAction
    {
        /// <summary>
        /// Indiciates that a job has been added to the queue.
        /// </summary>
        Added,

        /// <summary>
        /// Indicates that the job has been started by the controller.
        /// </summary>
        Started,

        /// <summary>
        /// Indicates that the job execution has been finished.
        /// </summary>
        Finished
    }
}

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Indicates that the job queue has been changed.
    /// </summary>
    /// <param name="sender">The event originator.</param>
    /// <param name="args">The event arguments.</param>
    public delegate void JobQueueChangedEventHandler(object sender, JobQueueChangedEventArgs args);
}

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is being invoked event if current job start executing.
    /// </summary>
    /// <param name="sender">Originator of the event.</param>
    /// <param name="args">Arguments of the event.</param>
    public delegate void JobExecutingEventHandler(object sender, JobExecutingEventArgs args);
}

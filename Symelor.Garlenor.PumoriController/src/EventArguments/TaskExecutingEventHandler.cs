namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is being invoked event if current task start executing.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void TaskExecutingEventHandler(object sender, TaskExecutingEventArgs args);
}

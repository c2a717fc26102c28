namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is being raised if a task is executed. Use TaskExecutedEventArgs to retrieve task.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void TaskExecutedEventHandler(object sender, TaskExecutedEventArgs args);
}

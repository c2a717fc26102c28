namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is being raised if a job is successfully executed. Use JobExecutedEventArgs to retrieve Job.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void JobExecutedEventHandler(object sender, JobExecutedEventArgs args);
}

/*
 * Handler signature taking job-executed event arguments and returning a value of type T.
 */
using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Controller
{
    internal delegate T ExecutedDelegate<T>(object sender, JobExecutedEventArgs args);
}

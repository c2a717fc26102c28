using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileOverview.Commands;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is raised before a command starts to execute.
    /// </summary>
    /// <param name="sender">Instance that raises this event.</param>
    /// <param name="args">Event arguments.</param>
    public delegate void CommandExecutingEventHandler(object sender, CommandExecutingEventArgs args);
}

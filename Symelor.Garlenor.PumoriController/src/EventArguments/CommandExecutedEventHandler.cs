using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileOverview.Commands;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is raised event when a command has finished execution.
    /// </summary>
    /// <param name="sender">Instance that raises this event.</param>
    /// <param name="args">Event arguments.</param>
    public delegate void CommandExecutedEventHandler(object sender, CommandExecutedEventArgs args);
}

using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Services
{
    /// <summary>
    /// Base of all commands.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Fires before the command starts.
        /// </summary>
        event CommandExecutingEventHandler Executing;

        /// <summary>
        /// Fires after the command has finished execution.
        /// </summary>
        event CommandExecutedEventHandler Executed;
    }
}

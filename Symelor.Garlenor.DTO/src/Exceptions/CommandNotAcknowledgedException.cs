using System;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// CommandNotAcknowledgedException.
    /// PD1364 compatible.
    /// </summary>
    [Serializable]
    public class CommandNotAcknowledgedException : System.Exception
    {
        /// <summary>
        /// Gets the uncompleted command.
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// Instantiates a new instance of the CommandNotAcknowledgedException class.
        /// </summary>
        /// <param name="command">The incomplete command.</param>
        public CommandNotAcknowledgedException(string command)
        {
            // Only the command text is kept; the exception message stays the base default.
            Command = command;
        }
    }
}

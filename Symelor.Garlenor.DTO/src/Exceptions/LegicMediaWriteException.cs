using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// Encapsulates errors which can occur during LEGIC media writing within the RFL communication layer.
    /// </summary>
    [Serializable]
    public class LegicMediaWriteException : Exception
    {
        /// <summary>
        /// Initializes a new instance of class LegicMediaWriteException.
        /// </summary>
        /// <param name="writeState">status code sent by the programmer.</param>
        public LegicMediaWriteException(WriteState writeState)
        {
            // Without a message argument the base Exception supplies its default message.
            WriteState = writeState;
        }

        /// <summary>
        /// Initializes a new instance of class LegicMediaWriteException.
        /// </summary>
        /// <param name="writeState">status code sent by the programmer.</param>
        /// <param name="message">Excpetion message.</param>
        public LegicMediaWriteException(WriteState writeState, string message)
            : base(string.Format(message + " Error code: {0}!", writeState))
        {
            // The message is concatenated into the format string before formatting, so braces in
            // the message are read as format items; the state follows as "Error code: X!".
            WriteState = writeState;
        }

        /// <summary>
        /// Initializes a new instance of class LegicMediaWriteException.
        /// </summary>
        /// <param name="message">Excpetion message.</param>
        public LegicMediaWriteException(string message) : base(message)
        {
        }

        /// <summary>
        /// Gets/Sets write state code reported by the programmer.
        /// </summary>
        public WriteState WriteState { get; private set; }
    }
}

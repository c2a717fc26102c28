using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// Encapsulates errors which can occur during LEGIC media segment creation within the RFL communication layer.
    /// </summary>
    [Serializable]
    public class LegicMediaAddSegmentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of class LegicMediaAddSegmentException.
        /// </summary>
        /// <param name="addSegmentState"></param>
        public LegicMediaAddSegmentException(AddSegmentState addSegmentState)
        {
            // Without a message argument the base Exception supplies its default message.
            AddSegmentState = addSegmentState;
        }

        /// <summary>
        /// Initializes a new instance of class LegicMediaAddSegmentException.
        /// </summary>
        /// <param name="addSegmentState"></param>
        /// <param name="message"></param>
        public LegicMediaAddSegmentException(AddSegmentState addSegmentState, string message)
            : base(string.Format(message + " Error code: {0}!", addSegmentState))
        {
            // The state is appended to the caller's message. The message is concatenated into the
            // format string before formatting, so braces in the message are read as format items.
            AddSegmentState = addSegmentState;
        }

        /// <summary>
        /// Initializes a new instance of class LegicMediaAddSegmentException.
        /// </summary>
        /// <param name="message"></param>
        public LegicMediaAddSegmentException(string message) : base(message)
        {
        }

        /// <summary>
        /// Gets/Sets add segment state code reported by the programmer.
        /// </summary>
        public AddSegmentState AddSegmentState { get; private set; }
    }
}

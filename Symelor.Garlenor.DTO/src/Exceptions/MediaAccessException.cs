using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// MediaAccessException.
    /// PD1364 compatible.
    /// </summary>
    [Serializable]
    public class MediaAccessException : Exception
    {
        /// <summary>
        /// Gets the error code that caused the exception.
        /// </summary>
        /// <value>ErrorCode</value>
        public MediaResult ErrorCode { get; private set; }

        /// <summary>
        /// Instantiates a new instance of the MediaAccessException class.
        /// </summary>
        /// <param name="resultCode">Error code.</param>
        public MediaAccessException(MediaResult resultCode)
        {
            // ErrorCode is set only by the code-taking constructors. The message-only constructor
            // leaves it at the enum default.
            ErrorCode = resultCode;
        }

        /// <summary>
        /// Instantiates a new instance of the MediaAccessException class.
        /// </summary>
        /// <param name="resultCode">Error code.</param>
        /// <param name="message">Exception message.</param>
        public MediaAccessException(MediaResult resultCode, string message)
            : base(string.Format(message + " Error code: {0}!", resultCode))
        {
            // The message text becomes part of the format string, so braces in it are read as
            // format items.
            ErrorCode = resultCode;
        }

        /// <summary>
        /// Instantiates a new instance of the MediaAccessException class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public MediaAccessException(string message) : base(message)
        {
        }
    }
}

using System;
using Symelor.Garlenor.Common.Enumerations;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// SecurityCardException.
    /// PD1460 compatible.
    /// </summary>
    [Serializable]
    public class SecurityCardException : Exception
    {
        /// <summary>
        /// Gets the error code that caused the exception.
        /// </summary>
        /// <value>ErrorCode</value>
        public SecurityChipResultCode ErrorCode { get; private set; }

        /// <summary>
        /// Instantiates a new instance of the SecurityCardException class.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        public SecurityCardException(SecurityChipResultCode errorCode)
        {
            // No message-only constructor exists, so every instance carries an explicit error
            // code.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Instantiates a new instance of the SecurityCardException class.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="message">Exception message.</param>
        public SecurityCardException(SecurityChipResultCode errorCode, string message)
            : base(string.Format(message + " Error code: {0}!", errorCode))
        {
            // The message text becomes part of the format string, so braces in it are read as
            // format items.
            ErrorCode = errorCode;
        }
    }
}

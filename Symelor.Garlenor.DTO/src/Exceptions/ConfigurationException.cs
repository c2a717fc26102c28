using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// ConfigurationException.
    /// PD1364 compatible.
    /// </summary>
    [Serializable]
    public class ConfigurationException : Exception
    {
        /// <summary>
        /// Gets the error code (ErrorCode) that caused the exception.
        /// </summary>
        /// <value>ErrorCode</value>
        public ConfigurationResult ErrorCode { get; private set; }

        /// <summary>
        /// Instantiates a new instance of the ConfigurationException class.
        /// </summary>
        /// <param name="resultCode">ErrorCode code.</param>
        public ConfigurationException(ConfigurationResult resultCode)
        {
            // ErrorCode is set only by the code-taking constructors. The message-only constructor
            // leaves it at the enum default.
            ErrorCode = resultCode;
        }

        /// <summary>
        /// Instantiates a new instance of the ConfigurationException class.
        /// </summary>
        /// <param name="resultCode">ErrorCode code.</param>
        /// <param name="message">Exception message.</param>
        public ConfigurationException(ConfigurationResult resultCode, string message)
            : base(string.Format(message + " Errorcode: {0}!", resultCode))
        {
            // The message text becomes part of the format string, so braces in it are read as
            // format items.
            ErrorCode = resultCode;
        }

        /// <summary>
        /// Instantiates a new instance of the ConfigurationException class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public ConfigurationException(string message) : base(message)
        {
        }
    }
}

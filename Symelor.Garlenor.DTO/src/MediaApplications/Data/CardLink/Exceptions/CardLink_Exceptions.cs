using System;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.Exceptions
{
    /// <summary>
    /// Exception for right data related problems
    /// </summary>
    [Serializable]
    public class CardLinkDeserializeException : ApplicationException
    {
        /// <summary>
        /// Callers read this reason instead of a message, since the constructor passes none to the
        /// base class.
        /// </summary>
        private DeserializeInfo _ErrorReason;
        /// <summary>
        /// The error reason
        /// </summary>
        public DeserializeInfo ErrorReason => _ErrorReason;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorInfo">Deserialize error info</param>
        public CardLinkDeserializeException(DeserializeInfo errorInfo)
            : base()
        {
            // The base exception is built without a message, so Message holds the default text.
            _ErrorReason = errorInfo;
        }
    }

    /// <summary>
    /// Indicates a duplicate right that already exists
    /// </summary>
    [Serializable]
    public class DuplicateException : ApplicationException
    {
        /// <summary>
        /// Default Constructor for DuplicateException
        /// </summary>
        public DuplicateException() : base()
        {
        }


        /// <summary>
        /// Constructor for DuplicateException
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public DuplicateException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Exception is thrown when the serialized output of a rights class exceeds the maximum number of bytes available for the data structure.
    /// </summary>
    [Serializable]
    public class SizeExceededException : ApplicationException
    {
        /// <summary>
        /// Default Constructor for SizeExceededException
        /// </summary>
        public SizeExceededException() : base()
        {
        }


        /// <summary>
        /// Constructor for SizeExceededException
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public SizeExceededException(string message) : base(message)
        {
        }
    }
}

using System;

namespace Symelor.Garlenor.DTO.Exceptions
{
    /// <summary>
    /// MediaNotFoundException.
    /// PD1364, PD1460 compatible.
    /// </summary>
    [Serializable]
    public class MediaNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of class MediaNotFoundException.
        /// </summary>
        public MediaNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of class MediaNotFoundException.
        /// </summary>
        /// <param name="message">message.</param>
        public MediaNotFoundException(string message) : base(message)
        {
        }
    }
}

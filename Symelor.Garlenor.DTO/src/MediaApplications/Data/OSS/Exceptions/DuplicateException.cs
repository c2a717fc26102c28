using System;


namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions
{
    /// <summary>
    /// The exception that is thrown when a duplicate of an appointed duplicate-check (e.g. DoorID) is added to a set. 
    /// </summary>
    public class DuplicateException : ApplicationException
    {
        /// <summary>
        /// Raised when an entry that must be unique, such as a door ID, is added twice.
        /// </summary>
        public DuplicateException()
            : base()
        {

        }
        public DuplicateException(string message)
            : base(message)
        {

        }
    }
}

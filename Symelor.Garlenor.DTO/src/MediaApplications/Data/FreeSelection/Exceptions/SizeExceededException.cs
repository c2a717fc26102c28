/*
 * ApplicationException that FreeSelection.Serialize throws when more than four locker numbers are
 * set.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.Exceptions
{
    public class SizeExceededException : ApplicationException
    {
         public SizeExceededException()
        {
        }

        public SizeExceededException(string message)
            : base(message)
        {
        }
    }
}

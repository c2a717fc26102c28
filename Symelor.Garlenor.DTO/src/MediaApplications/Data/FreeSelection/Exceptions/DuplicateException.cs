/*
 * ApplicationException subtype with an optional message and no extra state.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.Exceptions
{
    public class DuplicateException : ApplicationException
    {
         public DuplicateException()
        {
        }

        public DuplicateException(string message)
            : base(message)
        {
        }
    }
}

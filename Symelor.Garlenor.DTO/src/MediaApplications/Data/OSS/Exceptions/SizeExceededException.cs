/*
 * Exception for size limits; OSSData.Serialize throws it when schedule day or period counts fall
 * outside 1 to 4.
 */
using System;


namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions
{
    public class SizeExceededException : ApplicationException
    {
        public SizeExceededException()
            : base()
        {

        }

        public SizeExceededException(string message)
            : base(message)
        {

        }


    }
}

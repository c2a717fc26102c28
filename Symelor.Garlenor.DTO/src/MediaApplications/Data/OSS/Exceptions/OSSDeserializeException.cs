/*
 * Wraps a DeserializeInfo result in an exception, so the throwing Deserialize methods of OSSData,
 * OSSEvent and OSSInfo report why parsing failed instead of returning a status.
 */
using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions
{
    public class OSSDeserializeException : ApplicationException
    {
        #region Properties

        private DeserializeInfo _ErrorReason;

        public DeserializeInfo ErrorReason
        {
            get
            {
                return _ErrorReason;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// No message goes to the base, so the failure reason is readable only through ErrorReason.
        /// </summary>
        public OSSDeserializeException(DeserializeInfo errorInfo)
            : base()
        {
            _ErrorReason = errorInfo;
        }

        #endregion
    }
}

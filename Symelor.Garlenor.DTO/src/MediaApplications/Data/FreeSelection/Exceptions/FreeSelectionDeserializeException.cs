/*
 * ApplicationException that carries the DeserializeInfo reason a deserialization failed; the
 * reason is fixed at construction and can only be read.
 */
using System;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection.Exceptions
{
    public class FreeSelectionDeserializeException : ApplicationException
    {
        private DeserializeInfo _ErrorReason;

        public DeserializeInfo ErrorReason
        {
            get { return _ErrorReason; }
        }

        public FreeSelectionDeserializeException(DeserializeInfo errorInfo)
        {
            _ErrorReason = errorInfo;
        }
    }
}

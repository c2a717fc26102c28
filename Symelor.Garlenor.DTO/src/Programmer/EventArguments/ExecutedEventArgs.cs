/*
 * Base for completion events: the general outcome, a message and a validation result, with
 * subclasses adding a SpecificResult enum.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ExecutedEventArgs : EventArgs
    {
        [DataMember]
        public ExecutionResult GeneralResult { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Without DataMember, DataContractSerializer leaves this out of the contract.
        /// </summary>
        public ValidationResult ValidationResult { get; set; }
    }
}

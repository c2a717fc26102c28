/*
 * Request context for a PIN check, with a flag to show the PIN-entry dialog on the programmer.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class CheckPinContext : ContextBase
    {
        [DataMember]
        public bool ShowPinEnterDialogOnProgrammer { get; set; }
    }
}

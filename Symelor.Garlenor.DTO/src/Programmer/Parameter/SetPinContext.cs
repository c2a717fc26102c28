/*
 * Request context carrying the new PIN as a plain string.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class SetPinContext : ContextBase
    {
        [DataMember]
        public string Pin { get; set; }
    }
}

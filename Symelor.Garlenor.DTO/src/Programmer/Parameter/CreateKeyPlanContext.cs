/*
 * Request context for creating a key plan: its name and an optional Spc value, which is null when
 * absent.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class CreateKeyPlanContext : ContextBase
    {
        [DataMember]
        public string KeyPlanName { get; set; }

        [DataMember]
        public uint? Spc { get; set; }
    }
}

/*
 * Base for request contexts: a required compatibility criterion and a connection GUID, both
 * data-contract members.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    [DataContract]
    public class ContextBase
    {
        [DataMember]
        public CompatibilityAttribute RequiredCompatibility { get; set; }

        [DataMember]
        public Guid ConnectionId { get; set; }
    }
}

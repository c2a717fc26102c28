/*
 * Request context naming the single ProgrammerKeyPlan to delete; KeyPlanDeletedEventArgs returns
 * no key plan.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class DeleteKeyPlanContext : ContextBase
    {
        [DataMember]
        public ProgrammerKeyPlan KeyPlan { get; set; }
    }
}

/*
 * Request context for loading a key plan's content, selecting the key plan and a
 * ProgrammerFileKind, the same pair ImportFileContext uses.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class LoadKeyPlanContentContext : ContextBase
    {
        [DataMember]
        public ProgrammerKeyPlan KeyPlan { get; set; }

        [DataMember]
        public ProgrammerFileKind FileKind { get; set; }
    }
}

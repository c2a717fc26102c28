/*
 * Request context for importing a file into a key plan, stating which ProgrammerFileKind the
 * imported file is.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class ImportFileContext : ContextBase
    {
        [DataMember]
        public ProgrammerKeyPlan KeyPlan { get; set; }

        [DataMember]
        public ProgrammerFileKind FileKind { get; set; }
    }
}

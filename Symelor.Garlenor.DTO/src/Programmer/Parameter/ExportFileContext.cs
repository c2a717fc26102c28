/*
 * Request context for exporting one programmer file, identified by its header together with the
 * key plan it belongs to.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class ExportFileContext : ContextBase
    {
        [DataMember]
        public ProgrammerFileHeader ProgrammerFile { get; set; }

        [DataMember]
        public ProgrammerKeyPlan KeyPlan { get; set; }
    }
}

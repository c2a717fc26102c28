/*
 * Identifies the programmer model. Only members marked EnumMember belong to the data contract, and
 * the aliases reuse values 0 and 1.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Values 0 and 1 pick the programmer model.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ProgrammerModel
    {
        [EnumMember]
        Programmer1364 = 0,

        [EnumMember]
        Programmer1460 = 1,
        Original = Programmer1364,
        Pumori = Programmer1460,
        PumoriProgrammer = Programmer1460,
        /// <summary>
        /// Unkown, value 2, stands for neither model.
        /// </summary>
        [EnumMember]
        Unkown = 2,
    }
}

/*
 * Progress arguments for a running command: a percentage and, optionally, which master must be
 * presented, both written into a StringBuilder by Append.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    [DataContract]
    public class ExecutingEventArgs : EventArgs, IStringBuilderAppendable
    {
        // Progress in percent
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public int Progress { get; set; }

        [PD1364Compatible]
        [DataMember]
        public MasterPresentationInfo MasterPresentationRequired { get; set; }

        // Required by IStringBuilderAppendable interface
        public StringBuilder Append(StringBuilder text)
        {
            // Writes, for example, "Progress: 40%" with no trailing line break; Progress is not
            // range-checked.
            text.AppendFormat("Progress: {0}%", Progress);

            // The master block appears only when it is set, separated by an empty line.
            if (MasterPresentationRequired != null)
			{
                InfoBuilder.AddInfoEmptyLine(text);
                MasterPresentationRequired.Append(text);
            }

            return text;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Class that holds several CardLinkUpdate- objects that will be send over to the ACT.
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorCardLinkUpdate : IStringBuilderAppendable
    {
        #region Fields

        private List<ActuatorCardLinkUpdateEntry> _Entries;
        private byte _NumberOfPages;
        #endregion

        /// <summary>
        /// List of the single CardLinks to update
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorCardLinkUpdateEntry> Entries { get => _Entries;  set => _Entries = value; }

        /// <summary>
        /// Always 1 to the BAM -> update always has to fit into one page with the TD.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte NumberOfPages { get => _NumberOfPages; set => _NumberOfPages = value; }

        /// <summary>
        /// The parameterless constructor starts with an empty list, so Append can count entries
        /// straight away.
        /// </summary>
        public ActuatorCardLinkUpdate()
        {
            // The page count starts at 1 to match the single-page rule in the property comment;
            // nothing here enforces that later.
            this.NumberOfPages = 1;
            this.Entries = new List<ActuatorCardLinkUpdateEntry>();
        }
 
        /// <summary>
        /// Needed for JSONapi.
        /// </summary>
        /// <param name="entries"></param>
        public ActuatorCardLinkUpdate(List<ActuatorCardLinkUpdateEntry> entries)
        {
            // The list is stored as given, not copied; a null list here makes Append throw when it
            // reads Count.
            this.NumberOfPages = 1;
            this.Entries = entries;
        }

        /// <summary>
        /// Prints an info text
        /// </summary>
        /// <returns></returns>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "Number of Pages: {0}", this.NumberOfPages);

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "Number of CardLinkUpdate Entries: {0}", this.Entries.Count);

            foreach (ActuatorCardLinkUpdateEntry actuatorCardLinkUpdate in this.Entries)
                actuatorCardLinkUpdate.Append(text);

            return text;
        }
    }
}

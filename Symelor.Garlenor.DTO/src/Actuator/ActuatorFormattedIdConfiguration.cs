using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// E036.R001 Read Formatted ID Configuration
    /// </summary>
    [Serializable]
    [DataContract]
    [PD1460Compatible]
    public class ActuatorFormattedIdConfiguration
    {
        /// <summary>
        /// Offset for the whole ID area inside the media data.
        /// </summary>
        /// <value>
        /// Reading a value of zero is normal and means that the whole IDC is placed at the beginning of the media data.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public ushort RawDataStartOffset { get; set; }

        /// <summary>
        /// The length of the whole Formatted ID area.
        /// </summary>
        /// <value>
        /// Reading a value of zero means that that there is no configuration and all strings along with the sample IDs shall be left empty.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public byte RawDataLength { get; set; }

        /// <summary>
        /// The 6 sections inside the Smart Card.
        /// </summary>
        /// <value>
        /// Reading null is not permitted.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorFormattedIdSection> FormattedIdSections { get; set; }

        /// <summary>
        /// Always writes six section lines, padding with "Null" when the list is shorter, so dumps
        /// keep the same shape; entries past the sixth are never shown.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "{0}RawDataStartOffset : {1}", InfoBuilder.InfoTextIndent1, this.RawDataStartOffset);
            InfoBuilder.AddInfoLine(text, "{0}RawDataLength      : {1}", InfoBuilder.InfoTextIndent1, this.RawDataLength);

            if (this.FormattedIdSections == null)
            {
                InfoBuilder.AddInfoLine(text, "{0}FormattedIdSections: Null", InfoBuilder.InfoTextIndent1);
            }
            else
            {
                InfoBuilder.AddInfoLine(text, "{0}FormattedIdSections:", InfoBuilder.InfoTextIndent1);

                // Indexes 0 to 5 are printed whatever the count is; with three entries, sections
                // 3, 4 and 5 show as Null.
                for (int i = 0; i < 6; i++)// this should always be 6
                {
                    ActuatorFormattedIdSection s = null;
                    // Guards the indexer so a short list gives a Null line rather than an
                    // ArgumentOutOfRangeException.
                    if (this.FormattedIdSections.Count > i)
                    {
                        s = this.FormattedIdSections[i];
                    }

                    if (s == null)
                    {
                        InfoBuilder.AddInfoLine(text, "{0}Section [{1}]: Null", InfoBuilder.InfoTextIndent2, i);
                    }
                    else
                    {
                        InfoBuilder.AddInfoLine(text, "{0}Section [{1}] => Start: {2}; Length: {3}; BigEndian: {4}; Encoding: {5}",
                            InfoBuilder.InfoTextIndent2, i, s.StartPositionWithinRawData, s.FormattedIdSectionLength, s.BigEndian, s.Encoding);
                    }
                }
            }

            return text;
        }
    }
}

using System;
using System.Text;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// E036.R001 Formatted Id Section
    /// </summary>
    [Serializable]
    [DataContract]
    [PD1460Compatible]
    public class ActuatorFormattedIdSection
    {
        /// <summary>
        /// Start Position within the raw media data
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte StartPositionWithinRawData { get; set; }

        /// <summary>
        /// Length of the raw formatted ID section
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte FormattedIdSectionLength { get; set; }

        /// <summary>
        /// Character Encoding
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public FormattedIdEncoding Encoding { get; set; }

        /// <summary>
        /// Big-Endian number interpretation or not (i.e., Little-Endian)
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public bool BigEndian { get; set; }
    }
}

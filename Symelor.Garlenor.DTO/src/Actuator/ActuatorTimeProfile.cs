using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// DTO object representing a complete time profile for an actuator.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    [DataContract]
    public class ActuatorTimeProfile : IStringBuilderAppendable
    {
        private byte _Index;

        private SystemVersion _Version;

        private List<ActuatorTimeWindow> _TimeWindows;

        /// <summary>
        /// Gets or sets the Index.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public byte Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the versioning of the time window.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public SystemVersion Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
                
            }
        }

        /// <summary>
        /// Gets or sets a list of time window objects.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public List<ActuatorTimeWindow> TimeWindows
        {
            get
            {
                return _TimeWindows;
            }
            set
            {
                _TimeWindows = value;
                
            }
        }

        public ActuatorTimeProfile()
        {
            // Index starts at 1, not 0, and the window list starts empty and non-null so Append
            // can loop without a null check on the list.
            Index = 1;
            TimeWindows = new List<ActuatorTimeWindow>();
        }

        /// <summary>
        /// Appends the text with the content of the object to the <see cref="StringBuilder"/> instance.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // Version is formatted through the format string, so a null Version prints as empty
            // text instead of throwing.
            InfoBuilder.AddInfoLine(text, "{0}Index: {1}, {2}", InfoBuilder.InfoTextIndent1, Index, Version);

            // Null windows are skipped; a null TimeWindows list, which a serializer or a caller
            // can set, makes this loop throw.
            foreach (var timeWindow in TimeWindows)
            {
                if (timeWindow != null)
                {
                    timeWindow.Append(text, timeWindow.Index);
                }
            }

            return text;
        }
    }
}

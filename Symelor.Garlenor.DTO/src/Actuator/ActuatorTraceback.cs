using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// DTO object representing all traceback entries of an actuator.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    [ActuatorFileMapping(new[] { FileType.ActEstTraceback, FileType.ActEloTraceback, FileType.ActBamTraceback })]
    [DataContract]
    public class ActuatorTraceback : ActuatorFileBase
    {
        private ActuatorHeader _Header;

        private ActuatorOss _Oss;

        private List<ActuatorTracebackEntry> _Entries;

        /// <summary>
        /// Contains the common header information of actuator files and data.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public override ActuatorHeader Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
                
            }
        }

        /// <summary>
        /// The traceback entry is only set out of EST.
        /// </summary>
        /// <value>
        /// The traceback entry.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public ActuatorOss Oss
        {
            get
            {
                return _Oss;
            }
            set
            {
                _Oss = value;
                
            }
        }

        /// <summary>
        /// Contains the traceback entries taken from the actuator.
        /// The most current entry is the first entry.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public List<ActuatorTracebackEntry> Entries
        {
            get
            {
                return _Entries;
            }
            set
            {
                _Entries = value;
                
            }
        }

        public ActuatorTraceback()
        {
            // The parameterless constructor uses the ActBamTraceback file type by default,
            // although the class is mapped to three traceback file types.
            Header = new ActuatorHeader
            {
                FileType = FileType.ActBamTraceback
            };
            // The parameterless constructor creates an empty entry list, so Entries.Count and the
            // loop in Append work on a new instance.
            Entries = new List<ActuatorTracebackEntry>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTraceback"/> class.
        /// </summary>
        /// <param name="entries">The entries.</param>
        public ActuatorTraceback(List<ActuatorTracebackEntry> entries)
        {
            // This constructor leaves Header unset and stores the caller's list reference as it
            // is; a null list makes Append throw when it reads Entries.Count.
            Entries = entries;
        }

        /// <summary>
        /// Gets the traceback content as informational text.
        /// </summary>
        /// <returns>A string representing the content of the traceback entries.</returns>
        public string GetInfoText()
        {
            return ToString();
        }

        /// <summary>
        /// Converts the traceback to its string representation.
        /// </summary>
        /// <returns>String representation of the traceback entries.</returns>
        public override string ToString()
        {
            return Append(new StringBuilder()).ToString();
        }

        public override StringBuilder Append(StringBuilder text)
        {
            // The base content is written first, then the optional OSS block, then the entries, so
            // the text always keeps this section order.
            base.Append(text);

            // The OSS section is left out completely when Oss is null.
            if (Oss != null)
            {
                InfoBuilder.AddInfoEmptyLine(text);
                InfoBuilder.AddInfoLine(text, "*** OSS ***");
                InfoBuilder.AddInfoLine(text, "-----------");
                Oss.Append(text);
            }

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** Traceback ***");
            InfoBuilder.AddInfoLine(text, "-----------------");
            InfoBuilder.AddInfoLine(text, "Number of Traceback Entries: {0}", Entries.Count);
            // Entries are written in list order; per the property comment, the newest entry comes
            // first. A null entry in the list throws here.
            foreach (var entry in Entries)
            {
                entry.Append(text);
            }

            // The legend explains the one-letter flag columns written by each entry, so it has to
            // match the letters used in ActuatorTracebackEntry.Append.
            InfoBuilder.AddInfoLine(text, "Legend for Flags:");
            InfoBuilder.AddInfoLine(text, "B=IsBatteryLow, C=HasClockError, O=IsBoltOpen, P=IsWithPin, L=IsPinPadBatteryLow");
            return text;
        }
    }
}

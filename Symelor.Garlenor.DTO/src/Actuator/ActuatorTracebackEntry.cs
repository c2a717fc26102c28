/*
 * Holds one actuator traceback event: event code, source, media technology, identifier, timestamp,
 * status flags and an optional additional entry. The five flag booleans mirror bits of
 * AdditionalEventInfo. Assigning AdditionalEventInfo recomputes all five of them. The IsBoltOpen
 * setter works the other way and writes its value back into the BoltOpen bit. Append renders the
 * whole entry as one text line with a fixed-width flags column, then closes it with an empty info
 * line.
 */
using Symelor.Garlenor.Common.Misc;
using Symelor.Shared.Common.Timing;
using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents one single traceback entry that is normally handled self-sufficiently.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    [DataContract]
    public class ActuatorTracebackEntry : IStringBuilderAppendable
    {
        private byte _EventCode;
        
        private bool _IsBatteryLow;

        private bool _HasClockError;

        /// <summary>
        /// Nullable so that an unknown bolt state can be kept; null is reached only through the
        /// IsBoltOpen setter, because the AdditionalEventInfo setter always stores true or false
        /// here, and Append prints null as "?".
        /// </summary>
        private bool? _IsBoltOpen;
        
        /// <summary>
        /// Only controls whether Append prints the additional entry; it is not derived from whether
        /// AdditionalTracebackEntry is set, so the two can disagree.
        /// </summary>
        private bool _HasAdditionalEntry;

        private bool _IsWithPin;

        private bool _IsPinPadBatteryLow;

        private AdditionalEventInfo _AdditionalEventInfo;

        private ActuatorTracebackSource _Source;
        
        private byte _MediaTechnology;

        private UID _Uid;

        private TimeStamp _DateTime;

        private ActuatorAdditionalTracebackEntry _AdditionalTracebackEntry;

        /// <summary>
        /// Gets or sets the event code.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public byte EventCode
        {
            get
            {
                return _EventCode;
            }
            set
            {
                _EventCode = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the additional event information flags.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public AdditionalEventInfo AdditionalEventInfo
        {
            get
            {
                return _AdditionalEventInfo;
            }
            set
            {
                // Every flag field is recomputed from the new value, so this assignment overwrites
                // any earlier IsBoltOpen, including null; for example a value with only BoltOpen
                // and WithPin set gives IsBoltOpen and IsWithPin true and the other three false.
                _IsBatteryLow = value.HasFlag(AdditionalEventInfo.ActuatorBatteryLow);
                _IsWithPin = value.HasFlag(AdditionalEventInfo.WithPin);
                _IsPinPadBatteryLow = value.HasFlag(AdditionalEventInfo.PinPadBatteryLow);
                _IsBoltOpen = value.HasFlag(AdditionalEventInfo.BoltOpen);
                _HasClockError = value.HasFlag(AdditionalEventInfo.ClockError);
                _AdditionalEventInfo = value;
                
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has additional entry.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has additional entry; otherwise, <c>false</c>.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public bool HasAdditionalEntry
        {
            get
            {
                return _HasAdditionalEntry;
            }
            set
            {
                _HasAdditionalEntry = value;
                
            }
        }
        /// <summary>
        /// The flag properties have no public setters and take their values from AdditionalEventInfo,
        /// which must be assigned to change them.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public bool IsBatteryLow
        {
            get
            {
                return _IsBatteryLow;
            }
            private set
            {
                _IsBatteryLow = value;
            }
        }
        [PD1460Compatible]
        [DataMember]
        public bool IsPinPadBatteryLow
        {
            get
            {
                return _IsPinPadBatteryLow;
            }
            private set
            {
                _IsPinPadBatteryLow = value;
            }
        }
        [PD1460Compatible]
        [DataMember]
        public bool IsWithPin
        {
            get
            {
                return _IsWithPin;
            }
            private set
            {
                _IsWithPin = value;
            }
        }
        [PD1460Compatible]
        [DataMember]
        public bool HasClockError
        {
            get
            {
                return _HasClockError;
            }
            private set
            {
                _HasClockError = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bolt open.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public bool? IsBoltOpen
        {
            get
            {
                return _IsBoltOpen;
            }
            set
            {
                // True sets the BoltOpen bit; false and null both clear it by masking with the
                // seven listed flags, so any bit outside that list is dropped as well.
                if(value != null && value.Value == true)
                {
                    _AdditionalEventInfo |= AdditionalEventInfo.BoltOpen;
                }
                else
                {
                    _AdditionalEventInfo = _AdditionalEventInfo & (AdditionalEventInfo.MultiOutputReaderEvent | AdditionalEventInfo.WithPin | AdditionalEventInfo.PinPadBatteryLow | AdditionalEventInfo.Online | AdditionalEventInfo.HallSensorState | AdditionalEventInfo.ActuatorBatteryLow | AdditionalEventInfo.ClockError);
                }
                // Stored after the bit update so that null survives as "unknown" even though the
                // bit is cleared; the other flag fields are not touched here.
                _IsBoltOpen = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ActuatorTracebackSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the media technology.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public byte MediaTechnology
        {
            get
            {
                return _MediaTechnology;
            }
            set
            {
                _MediaTechnology = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the UID.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public UID Uid
        {
            get
            {
                return _Uid;
            }
            set
            {
                _Uid = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public TimeStamp DateTime
        {
            get
            {
                return _DateTime;
            }
            set
            {
                _DateTime = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the additional traceback entry.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ActuatorAdditionalTracebackEntry AdditionalTracebackEntry
        {
            get
            {
                return _AdditionalTracebackEntry;
            }
            set
            {
                _AdditionalTracebackEntry = value;
                
            }
        }

        /// <summary>
        /// Dumps the contents of the object as informational text into the stream.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            var timeStamp = DateTime;
            
            // Writes without a line break: abbreviated day name, date as dd.MM.yyyy, the
            // TotalSeconds count with group separators, and EventCode as two hex digits, e.g. 10
            // becomes 0x0A.
            text.AppendFormat("{0:ddd, dd.MM.yyyy HH:mm:ss} ({1:N0} seconds), EventCode=0x{2:X2}, Source={3}, MediaTechnology={4}", timeStamp.RepresentedDateTime, timeStamp.TotalSeconds, EventCode, Source, MediaTechnology);

            // CID identifiers are tested first so they print the decimal value, a slash and the
            // display value, plus UsedKeyIndex; any other UID takes the plain branch.
            if (Uid is CID)
            {
                var displayValue = (((CID)Uid as UID) == null ? "[None]" : (((CID)Uid as UID).ValueAsDecimalString + "/" + (((CID)Uid).DisplayValue)));
                text.Append(", CID=").Append(displayValue);
                text.Append(", UsedKeyIndex=").Append(((CID)Uid).UsedKeyIndex);
            }
            else
            {
                // A null Uid prints "[None]" rather than throwing.
                var displayValue = (Uid == null ? "[None]" : (Uid.DisplayValue));
                text.Append(", UID=").Append(displayValue);
            }

            // The flags column is always five characters, one slot each for B, C, O, P and L in
            // the order of the legend printed by ActuatorTraceback; an unset flag prints a space
            // and an unknown bolt state "?", so battery low, unknown bolt and PIN gives "B ?P ".
            text.Append(", Flags=");
            text.Append(IsBatteryLow ? "B" : " ");
            text.Append(HasClockError ? "C" : " ");
            text.Append(IsBoltOpen == null ? "?" : IsBoltOpen.Value ? "O" : " ");
            text.Append(IsWithPin ? "P" : " ");
            text.Append(IsPinPadBatteryLow ? "L" : " ");
            // The cast keeps only the low eight bits, shown as two hex digits.
            text.Append(String.Format(", AdditionalEventInfo=0x{0:X2}", (byte)AdditionalEventInfo));

            // Printed only when HasAdditionalEntry is set; if the flag is set but no entry object
            // exists, the marker "[Is missing]" is written instead, so the flag alone never causes
            // a null dereference.
            if (HasAdditionalEntry)
            {
                if (AdditionalTracebackEntry != null)
                {
                    // OutputBits are rendered with ToHexStringDebugBigEndian, so byte order in the
                    // text follows that helper.
                    text.AppendFormat("AdditionalEntry: EventCode=0x{0:X2}, SubEventCode=0x{1:X2}, OutputBits={2}", AdditionalTracebackEntry.EventCode, AdditionalTracebackEntry.SubEventCode, AdditionalTracebackEntry.OutputBits.ToHexStringDebugBigEndian());
                }
                else
                {
                    text.AppendFormat("AdditionalEntry: [Is missing]");
                }
            }
            // Everything above was appended without a newline, so this InfoBuilder call ends the
            // entry and lets the next traceback entry in ActuatorTraceback start on its own line.
            Symelor.Garlenor.DTO.Utility.InfoBuilder.AddInfoEmptyLine(text);
            return text;
        }
    }
}

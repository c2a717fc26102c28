using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Specific time zone for the actuator.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    [DataContract]
    public class ActuatorTimeZone : IStringBuilderAppendable
    {
        private DaylightSavingTime _DaylightSavingTimeType;

        private DaylightSavingTimeRule _StartDaylightSavingTimeRule;

        private DaylightSavingTimeRule _EndDaylightSavingTimeRule;

        private TimeStamp? _StartDaylightTimeFixed;

        private TimeStamp? _EndDaylightTimeFixed;

        private int? _TimeZoneId;

        private short _UtcOffset;

        /// <summary>
        /// Gets or sets the daylight saving time type.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public DaylightSavingTime DaylightSavingTimeType
        {
            get
            {
                return _DaylightSavingTimeType;
            }
            set
            {
                _DaylightSavingTimeType = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the start rule for the daylight saving time (if daylight saving time type is <see cref="DaylightSavingTime.Rule"/>).
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public DaylightSavingTimeRule StartDaylightSavingTimeRule
        {
            get
            {
                return _StartDaylightSavingTimeRule;
            }
            set
            {
                _StartDaylightSavingTimeRule = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the end rule for the daylight saving time (if daylight saving time type is <see cref="DaylightSavingTime.Rule"/>).
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public DaylightSavingTimeRule EndDaylightSavingTimeRule
        {
            get
            {
                return _EndDaylightSavingTimeRule;
            }
            set
            {
                _EndDaylightSavingTimeRule = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the fixed start time for the daylight saving time (if daylight saving time type is <see cref="DaylightSavingTime.Fixed"/>).
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public TimeStamp? StartDaylightTimeFixed
        {
            get
            {
                return _StartDaylightTimeFixed;
            }
            set
            {
                _StartDaylightTimeFixed = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the fixed end time for the daylight saving time (if daylight saving time type is <see cref="DaylightSavingTime.Fixed"/>).
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public TimeStamp? EndDaylightTimeFixed
        {
            get
            {
                return _EndDaylightTimeFixed;
            }
            set
            {
                _EndDaylightTimeFixed = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the id of the time zone (index of the time zone offset in the table of time zone offsets).
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public int? TimeZoneId
        {
            get
            {
                return _TimeZoneId;
            }
            set
            {
                _TimeZoneId = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the UTC offset in minutes.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public short UtcOffset
        {
            get
            {
                return _UtcOffset;
            }
            set
            {
                _UtcOffset = value;
                
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTimeZone"/> class with no daylight saving time definition.
        /// </summary>
        public ActuatorTimeZone()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTimeZone"/> class with <see cref="DaylightSavingTimeRule"/> definitions.
        /// </summary>
        public ActuatorTimeZone(DaylightSavingTimeRule start, DaylightSavingTimeRule end, short utcOffset, int? timeZoneId)
        {
            // The rule constructor sets the type to Rule; the fixed start and end times stay null
            // in this case.
            DaylightSavingTimeType = DaylightSavingTime.Rule;
            StartDaylightSavingTimeRule = start;
            EndDaylightSavingTimeRule = end;
            UtcOffset = utcOffset;
            TimeZoneId = timeZoneId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTimeZone"/> class with <see cref="DaylightSavingTime.Fixed"/> definitions.
        /// </summary>
        public ActuatorTimeZone(TimeStamp start, TimeStamp end, short utcOffset, int? timeZoneId)
        {
            // The fixed constructor sets the type to Fixed; the start and end rules stay null in
            // this case.
            DaylightSavingTimeType = DaylightSavingTime.Fixed;
            StartDaylightTimeFixed = start;
            EndDaylightTimeFixed = end;
            UtcOffset = utcOffset;
            TimeZoneId = timeZoneId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTimeZone"/> class with no daylight saving time definition.
        /// </summary>
        public ActuatorTimeZone(short utcOffset, int? timeZoneId)
        {
            // With type None, neither rules nor fixed times are set, and Append prints only the
            // offset and id.
            DaylightSavingTimeType = DaylightSavingTime.None;
            UtcOffset = utcOffset;
            TimeZoneId = timeZoneId;
        }

        /// <summary>
        /// Only the daylight saving fields that match DaylightSavingTimeType are printed, so values
        /// set for the other type never show up in the text.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "Time Zone:");
            // The parameterless constructor leaves DaylightSavingTimeType at its default enum
            // value; it is printed here only if that value equals Rule or Fixed.
            if (DaylightSavingTimeType == DaylightSavingTime.Rule)
            {
                // The rules are called directly, so a Rule type with a null start or end rule
                // throws here.
                InfoBuilder.AddInfoLine(text, "   Start rule  : " + StartDaylightSavingTimeRule.ToString());
                InfoBuilder.AddInfoLine(text, "   End rule    : " + EndDaylightSavingTimeRule.ToString());
            }
            else if (DaylightSavingTimeType == DaylightSavingTime.Fixed)
            {
                // Calling ToString on an empty nullable gives an empty string, so a Fixed type
                // with no times prints blank values instead of throwing.
                InfoBuilder.AddInfoLine(text, "   Start fixed : " + StartDaylightTimeFixed.ToString());
                InfoBuilder.AddInfoLine(text, "   End fixed   : " + EndDaylightTimeFixed.ToString());
            }
            // UtcOffset is in minutes, so a value of 60 is printed as "60 minutes", which is a
            // one-hour offset from UTC.
            InfoBuilder.AddInfoLine(text, "   UTC offset  : {0} minutes", UtcOffset);
            // A null TimeZoneId prints as empty text through the format call.
            InfoBuilder.AddInfoLine(text, "   Time zone Id: {0}", TimeZoneId);
            return text;
        }
    }
}

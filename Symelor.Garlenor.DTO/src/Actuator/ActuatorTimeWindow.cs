using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Wrapper for all parameters related to a time window if the new KDH time functions are used.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    [DataContract]
    public class ActuatorTimeWindow : IStringBuilderAppendable
    {
        private byte _Index;

        private TimeRange _StartEndTime;

        private DaysOfWeek _Weekdays;

        private DayType _DayTypes;

        private bool _IsPinRequired;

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
        /// Gets or sets the start and end time for valid operation.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public TimeRange StartEndTime
        {
            get
            {
                return _StartEndTime;
            }
            set
            {
                _StartEndTime = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the flags indication the weekdays a given time frame is valid on.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public DaysOfWeek Weekdays
        {
            get
            {
                return _Weekdays;
            }
            set
            {
                _Weekdays = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the day type (regular, preholiday, holiday and/or forced) the time frame is valid on.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public DayType DayTypes
        {
            get
            {
                return _DayTypes;
            }
            set
            {
                _DayTypes = value;
                
            }
        }

        /// <summary>
        /// Gets or sets whether a PIN is required during this time window.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public bool IsPinRequired
        {
            get
            {
                return _IsPinRequired;
            }
            set
            {
                _IsPinRequired = value;
                
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // StartEndTime and DayTypes are called directly, so this throws if StartEndTime is
            // null; Weekdays goes through the format call.
            return string.Format("{0}; {1}; {2}", StartEndTime.ToString(), DayTypes.ToString(), Weekdays);
        }


        /// <summary>
        /// This overload prints the given timeWindowIndex as the label and also the stored Index at
        /// the end, so both can be compared when they differ.
        /// </summary>
        public StringBuilder Append(StringBuilder text, int timeWindowIndex)
        {
            // StartTime and EndTime are read through .Value, so a window without a start or end
            // time throws here instead of printing.
            InfoBuilder.AddInfoLine(
                text,
                "{0}TimeWindow {1}: {2:HH:mm}-{3:HH:mm}; Weekdays=0x{4:X2} ({5}), DayTypes=0x{6:X2} ({7}), PIN required: {8}, Index={9}",
                InfoBuilder.InfoTextIndent2,
                timeWindowIndex,
                this.StartEndTime.StartTime.Value,
                this.StartEndTime.EndTime.Value,
                (byte)this.Weekdays,
                this.Weekdays.ToString(),
                (byte)this.DayTypes,
                this.DayTypes.ToString(),
                this.IsPinRequired,
                Index);
            return text;
        }

        /// <summary>
        /// This overload prints neither the label index nor the stored Index; use the other
        /// overload where windows must be told apart.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // Weekdays and DayTypes are cast to byte for the hex part, so only their lowest eight
            // bits appear there; the name text next to it shows the full flag value.
            InfoBuilder.AddInfoLine(
                text,
                "{0}TimeWindow: {1:HH:mm}-{2:HH:mm}; Weekdays=0x{3:X2} ({4}), DayTypes=0x{5:X2} ({6}), PIN required: {7}",
                InfoBuilder.InfoTextIndent2,
                this.StartEndTime.StartTime.Value,
                this.StartEndTime.EndTime.Value,
                (byte)this.Weekdays,
                this.Weekdays.ToString(),
                (byte)this.DayTypes,
                this.DayTypes.ToString(),
                this.IsPinRequired);
            return text;
        }
    }
}

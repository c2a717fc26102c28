using System;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Timing
{
    /// <summary>
    /// The time zone of a programmer: offset from UTC and daylight saving time, either by rule
    /// or by fixed start and end.
    /// </summary>
    [Serializable]
    public class TimeZoneData
    {
        public uint Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Minutes from UTC without daylight saving time.
        /// </summary>
        public short BaseUtcOffset { get; set; }

        public DaylightSavingTimeType DaylightSavingTimeType { get; set; }

        /// <summary>
        /// Minutes added during daylight saving time.
        /// </summary>
        public short DaylightSavingTimeOffset { get; set; }

        public DaylightSavingTimeRule DaylightSavingTimeRuleStart { get; set; }

        public DaylightSavingTimeRule DaylightSavingTimeRuleEnd { get; set; }

        public TimeStamp? DaylightSavingTimeStart { get; set; }

        public TimeStamp? DaylightSavingTimeEnd { get; set; }
    }
}

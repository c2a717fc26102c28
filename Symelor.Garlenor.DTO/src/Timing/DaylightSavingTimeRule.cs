using System;

namespace Symelor.Garlenor.DTO.Timing
{
    /// <summary>
    /// The day and hour daylight saving time starts or ends, given as a rule: in the month, the
    /// week-th (1 to 4, 5 = last) day of week, at the hour.
    /// </summary>
    [Serializable]
    public class DaylightSavingTimeRule
    {
        public byte Month { get; set; }

        public byte Week { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public byte Hour { get; set; }

        public DaylightSavingTimeRule()
        {
        }

        public DaylightSavingTimeRule(byte month, byte week, DayOfWeek dayOfWeek, byte hour)
        {
            Month = month;
            Week = week;
            DayOfWeek = dayOfWeek;
            Hour = hour;
        }

        public override string ToString()
        {
            return string.Format("Month={0}, Week={1}, DayOfWeek={2}, Hour={3}", Month, Week, DayOfWeek, Hour);
        }
    }
}

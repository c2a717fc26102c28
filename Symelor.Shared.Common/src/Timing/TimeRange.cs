using System;

namespace Symelor.Shared.Common.Timing
{
    /// <summary>
    /// A period of the day from a start time to an end time.
    /// </summary>
    [Serializable]
    public class TimeRange
    {
        public Time StartTime { get; set; }

        public Time EndTime { get; set; }

        public TimeRange(Time startTime, Time endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Keeps the time of day of both values; their dates are dropped.
        /// </summary>
        public TimeRange(DateTime startTime, DateTime endTime)
            : this(new Time(startTime), new Time(endTime))
        {
        }

        public override string ToString()
        {
            return string.Format("{0:HH:mm}-{1:HH:mm}", (DateTime)StartTime, (DateTime)EndTime);
        }
    }
}

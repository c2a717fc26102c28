using System;

namespace Symelor.Shared.Common.Timing
{
    /// <summary>
    /// A period from one time stamp to another, both included. Ranges sort by their start.
    /// </summary>
    [Serializable]
    public class TimeStampRange : IComparable<TimeStampRange>
    {
        public TimeStamp StartTimeStamp { get; set; }

        public TimeStamp EndTimeStamp { get; set; }

        public TimeStampRange(TimeStamp startTimeStamp, TimeStamp endTimeStamp)
        {
            StartTimeStamp = startTimeStamp;
            EndTimeStamp = endTimeStamp;
        }

        /// <summary>
        /// One whole day, from 00:00:00 to 23:59:59.
        /// </summary>
        public TimeStampRange(Date date)
            : this(date, date)
        {
        }

        /// <summary>
        /// Whole days, from 00:00:00 of the start date to 23:59:59 of the end date.
        /// </summary>
        public TimeStampRange(Date startDate, Date endDate)
            : this(new TimeStamp(startDate.Value), new TimeStamp(endDate.Value.AddDays(1).AddSeconds(-1)))
        {
        }

        public int CompareTo(TimeStampRange other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = StartTimeStamp.CompareTo(other.StartTimeStamp);
            return result != 0 ? result : EndTimeStamp.CompareTo(other.EndTimeStamp);
        }

        public override string ToString()
        {
            return StartTimeStamp + " - " + EndTimeStamp;
        }
    }
}

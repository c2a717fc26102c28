using System;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Defines a holiday that is used in <see cref="TimeWindow"/>
    /// </summary>
    public class Holiday : IComparable
    {
        private DateTime _Start;

        private DateTime _End;

        /// <summary>
        /// Initializes a new instance of the <see cref="Holiday"/> class.
        /// </summary>
        public Holiday()
        {
            // MaxValue in both fields marks a holiday with no dates set.
            Start = DateTime.MaxValue;
            End = DateTime.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Holiday"/> class.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        public Holiday(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Holiday"/> class.
        /// </summary>
        /// <param name="timeStampRange">The time stamp range.</param>
        public Holiday(TimeStampRange timeStampRange)
        {
            Start = (DateTime)timeStampRange.StartTimeStamp;
            End = (DateTime)timeStampRange.EndTimeStamp;
        }

        internal Holiday(int startDay, int startMonth, int startYear, int endDay, int endMonth, int endYear)
        {
            // Invalid day, month or year combinations throw ArgumentOutOfRangeException from
            // DateTime.
            Start = new DateTime(startYear, startMonth, startDay);
            End = new DateTime(endYear, endMonth, endDay);
        }

        /// <summary>
        /// Start date of the Holiday containing a dummy time part.
        /// (Time part has no meaning)
        /// </summary>
        public DateTime Start
        {
            get { return _Start; }
            set { _Start = value; }
        }

        /// <summary>
        /// End date of the Holiday containing a dummy time part.
        /// (Time part has no meaning)
        /// </summary>
        public DateTime End
        {
            get { return _End; }
            set { _End = value; }
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Holiday"/> to <see cref="TimeStampRange"/>.
        /// </summary>
        /// <param name="holiday">The holiday.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator TimeStampRange(Holiday holiday)
        {
            // Start and End are passed without a check that End is not before Start.
            return new TimeStampRange(holiday.Start, holiday.End);
        }

        #region IComparable Members

        /// <summary>
        /// Compares the current instance to the obj parameter.
        /// </summary>
        /// <param name="obj">compare object</param>
        /// <returns>
        /// The return value is a number indicating the sort order of the current instance compared to the object.
        /// </returns>
        public int CompareTo(object obj)
        {
            Holiday h = obj as Holiday;
            if (h != null)
            {
                // Holidays are ordered by Start only, so holidays with the same start but
                // different ends compare as equal.
                return this.Start.CompareTo(h.Start);
            }
            // A null or foreign object compares as equal.
            return 0;
        }

        #endregion
    }
}

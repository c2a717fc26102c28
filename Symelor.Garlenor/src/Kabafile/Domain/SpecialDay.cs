using System;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Defines a special day that is used in <see cref="TimeWindow"/>
    /// </summary>
    public class SpecialDay : IComparable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialDay"/> class.
        /// </summary>
        public SpecialDay()
        {
            //NOP default constructor for BinaryOnly
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialDay"/> class.
        /// </summary>
        /// <param name="date">The date.</param>
        public SpecialDay(DateTime date)
        {
            this.Date = date;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialDay"/> class.
        /// </summary>
        /// <param name="timeStampRange">The time stamp range.</param>
        public SpecialDay(TimeStampRange timeStampRange)
        {
            // Only the start of the range is kept; any end timestamp is discarded.
            this.Date = (DateTime)timeStampRange.StartTimeStamp;
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date { get; set; }

        /// <summary>
        /// Performs an implicit conversion from <see cref="SpecialDay"/> to <see cref="TimeStampRange"/>.
        /// </summary>
        /// <param name="specialDay">The special day.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator TimeStampRange(SpecialDay specialDay)
        {
            // Converts to a single-date range; the time-of-day part of Date plays no role in the
            // range.
            return new TimeStampRange((Symelor.Shared.Common.Timing.Date)specialDay.Date);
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
            SpecialDay sd = obj as SpecialDay;
            if (sd != null)
            {
                return this.Date.CompareTo(sd.Date);
            }
            // A null or foreign object compares as equal, not as ordered.
            return 0;
        }

        #endregion
    }
}

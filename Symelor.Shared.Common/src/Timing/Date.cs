using System;

namespace Symelor.Shared.Common.Timing
{
    /// <summary>
    /// A calendar date without time of day.
    /// </summary>
    [Serializable]
    public class Date
    {
        private readonly DateTime _Date;

        public int Year => _Date.Year;

        public int Month => _Date.Month;

        public int Day => _Date.Day;

        /// <summary>
        /// The date at 00:00:00.
        /// </summary>
        public DateTime Value => _Date;

        /// <summary>
        /// Throws when year, month and day make no valid date.
        /// </summary>
        public Date(int year, int month, int day)
        {
            _Date = new DateTime(year, month, day);
        }

        public static explicit operator Date(DateTime dateTime)
        {
            return new Date(dateTime.Year, dateTime.Month, dateTime.Day);
        }

        public static implicit operator DateTime(Date date)
        {
            return date == null ? new DateTime() : date._Date;
        }

        public override bool Equals(object obj)
        {
            return obj is Date && ((Date)obj)._Date == _Date;
        }

        public override int GetHashCode()
        {
            return _Date.GetHashCode();
        }

        public override string ToString()
        {
            return _Date.ToShortDateString();
        }
    }
}

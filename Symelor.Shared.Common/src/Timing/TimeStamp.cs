using System;

namespace Symelor.Shared.Common.Timing
{
    /// <summary>
    /// A point in time as the devices store it: unsigned 32-bit seconds since 2000-01-01 00:00:00.
    /// Valid from 2000-01-01 00:00:00 (0) to 2099-12-31 23:59:59 (<see cref="MaxSeconds"/>);
    /// the constructors throw outside that range.
    /// </summary>
    [Serializable]
    public struct TimeStamp : IComparable<TimeStamp>, IComparable, IEquatable<TimeStamp>
    {
        /// <summary>
        /// Seconds of 2099-12-31 23:59:59, the last second a time stamp can hold.
        /// </summary>
        public const uint MaxSeconds = 3155759999;

        /// <summary>
        /// The date that zero seconds stand for.
        /// </summary>
        public static readonly DateTime Zero = new DateTime(2000, 1, 1);

        public static readonly TimeStamp MinValue = new TimeStamp(0u);

        public static readonly TimeStamp MaxValue = new TimeStamp(MaxSeconds);

        private readonly uint _TotalSeconds;

        public TimeStamp(uint totalSeconds)
        {
            if (totalSeconds > MaxSeconds)
            {
                throw new ArgumentOutOfRangeException("totalSeconds", totalSeconds, "A time stamp ends at 2099-12-31 23:59:59.");
            }
            _TotalSeconds = totalSeconds;
        }

        /// <summary>
        /// Takes the date and time to the second; fractions of a second are dropped.
        /// </summary>
        public TimeStamp(DateTime dateTime)
        {
            double seconds = Math.Floor((dateTime - Zero).TotalSeconds);
            if (seconds < 0 || seconds > MaxSeconds)
            {
                throw new ArgumentOutOfRangeException("dateTime", dateTime, "A time stamp lies between 2000-01-01 and 2099-12-31 23:59:59.");
            }
            _TotalSeconds = (uint)seconds;
        }

        public uint TotalSeconds => _TotalSeconds;

        public DateTime RepresentedDateTime => Zero.AddSeconds(_TotalSeconds);

        public static TimeStamp Now => new TimeStamp(DateTime.Now);

        public static TimeStamp UtcNow => new TimeStamp(DateTime.UtcNow);

        public static implicit operator DateTime(TimeStamp timeStamp)
        {
            return timeStamp.RepresentedDateTime;
        }

        public static implicit operator TimeStamp(DateTime dateTime)
        {
            return new TimeStamp(dateTime);
        }

        public int CompareTo(TimeStamp other)
        {
            return _TotalSeconds.CompareTo(other._TotalSeconds);
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (!(obj is TimeStamp))
            {
                throw new ArgumentException("Object is not a TimeStamp.", "obj");
            }
            return CompareTo((TimeStamp)obj);
        }

        public bool Equals(TimeStamp other)
        {
            return _TotalSeconds == other._TotalSeconds;
        }

        public override bool Equals(object obj)
        {
            return obj is TimeStamp && Equals((TimeStamp)obj);
        }

        public override int GetHashCode()
        {
            return _TotalSeconds.GetHashCode();
        }

        public override string ToString()
        {
            return RepresentedDateTime.ToString();
        }
    }
}

/*
 * Holds a time of day as a DateTime pinned to 1 January 2000, so comparisons, equality and hashing
 * ignore the date and any fraction of a second. It converts implicitly to and from DateTime.
 */
using System;

namespace Symelor.Shared.Common.Timing
{
	[Serializable]
	public class Time
	{
		private DateTime _Time;

		public int Hour => _Time.Hour;

		public int Minute => _Time.Minute;

		public int Second => _Time.Second;

		public DateTime Value => _Time;

		public static Time Now => DateTime.Now;

		public Time(int hour, int minute, int second)
		{
			_Time = new DateTime(2000, 1, 1, hour, minute, second);
		}

		public Time(DateTime dateTime)
		{
			_Time = new DateTime(2000, 1, 1, dateTime.Hour, dateTime.Minute, dateTime.Second);
		}

		/// <summary>
		/// Each comparison operator returns false when either side is null, so neither t &gt; null
		/// nor t &lt;= null holds.
		/// </summary>
		public static bool operator >(Time t1, Time t2)
		{
			if (t1 == null || t2 == null)
			{
				return false;
			}
			return t1.Value > t2.Value;
		}

		public static bool operator <(Time t1, Time t2)
		{
			if (t1 == null || t2 == null)
			{
				return false;
			}
			return t1.Value < t2.Value;
		}

		public static bool operator >=(Time t1, Time t2)
		{
			if (t1 == null || t2 == null)
			{
				return false;
			}
			return t1.Value >= t2.Value;
		}

		public static bool operator <=(Time t1, Time t2)
		{
			if (t1 == null || t2 == null)
			{
				return false;
			}
			return t1.Value <= t2.Value;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Time))
			{
				return false;
			}
			// Two times are equal when neither is greater, which means the same hour, minute and
			// second.
			return (!(this > (Time)obj) && !(this < (Time)obj));
		}

		public static bool Equals(Time timeX, Time timeY)
		{
			if (timeX == null && timeY == null)
			{
				return true;
			}
			if ((timeX == null && timeY != null) || (timeX != null && timeY == null))
			{
				return false;
			}
			return timeX.Equals(timeY);
		}

		public static implicit operator Time(DateTime t)
		{
			return new Time(t.Hour, t.Minute, t.Second);
		}

		public static implicit  operator DateTime(Time d)
		{
			// A null Time converts to the default DateTime, not to midnight on 1 January 2000.
			if (d == null)
			{
				return new DateTime();
			}
			return new DateTime(2000, 1, 1, d.Hour, d.Minute, d.Second);
		}

		public string ToString(string format)
		{
			return _Time.ToString(format);
		}

		/// <summary>
		/// The hash comes from the same pinned value that Equals compares, so equal times hash
		/// alike.
		/// </summary>
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}

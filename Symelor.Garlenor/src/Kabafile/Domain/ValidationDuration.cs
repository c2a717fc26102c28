/*
 * A validation duration entry: an index limited to 3-7, paired with a duration stored in whole
 * hours, with instances sorted by index.
 */
using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use
	/// </summary>
	public class ValidationDuration : IComparable
	{
		byte _Index;
		TimeSpan _Duration;

		public byte Index
		{
			get
			{
				return this._Index;
			}
			set
			{
				// Only indexes 3 to 7 are accepted; anything else throws and leaves the old value.
				if ((value < 3) || (value > 7))
				{
					throw new ArgumentException("Invalid Index, allowed range: 3-7", "Index");
				}
				this._Index = value;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return this._Duration;
			}
			set
			{
				// PAC up to 999 days
				if (value.TotalDays > 999.0)
				{
					throw new ArgumentException("Invalid Duration, range: 0h to 999 Days", "Duration");
				}
				// Only whole hours are kept and the fraction is truncated, so 90 minutes is stored
				// as 1 hour and 30 minutes as 0.
				this._Duration = new TimeSpan((int)value.TotalHours, 0, 0);
			}
		}


		public ValidationDuration()
		{
			// Starts at index 3, the lowest allowed value, with a zero duration.
			this.Index = 3;
		}

		/// <param name="index">Index (range: 3 - 7)</param>
		/// <param name="duration">Duration (PAC: up to 999 days)</param>
		public ValidationDuration(byte index, TimeSpan duration)
		{
			this.Index = index;
			this.Duration = duration;
		}

		public override string ToString()
		{
			// For example, index 4 with 24 hours prints "4:1.00:00:00".
			return this.Index.ToString() + ":" + this.Duration.ToString();
		}

		public int CompareTo(object obj)
		{
			ValidationDuration otherOne = obj as ValidationDuration;
			// This instance sorts before a null argument; otherwise only the indexes are compared.
			if (obj == null)
			{
				return -1;
			}
			return this.Index.CompareTo(otherOne.Index);
		}
	}
}

/*
 * A numbered time profile built on TimeFZ. It pairs a byte index with the inherited time window
 * collection, sorts by that index through CompareTo, and prints its header followed by its windows
 * in ToString.
 */
using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use only
	/// </summary>
	public class TimeProfile : TimeFZ, IComparable
	{
		/// <summary>
		/// Guards the inherited pass-through: with no collection the version reads as 0 and writes
		/// are dropped, instead of dereferencing a null TimeWindowList.
		/// </summary>
		public override int Version
		{
			get
			{
				if (this.TimeWindowList != null)
				{
					return base.Version;
				}
				return 0;
			}
			set
			{
				if (this.TimeWindowList != null)
				{
					base.Version = value;
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public byte _Index;

		/// <summary>
		/// For internal use only
		/// </summary>
		internal byte IndexInternal
		{
			get
			{
				return this._Index;
			}
			// Unlike Index, this setter skips the zero check, so internal callers can store 0.
			set
			{
				this._Index = value;
			}
		}

		public byte Index
		{
			get
			{
				return this._Index;
			}
			set
			{
				// Zero is rejected here, but IndexInternal and the constructors write _Index
				// directly and can still store it.
				if (value == 0)
				{
					throw new ArgumentException("'0' is not valid for this property", "TimeProfile.Index");
				}
				this._Index = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public override string ToString()
		{
		    string result = string.Format(
		        "TP {0} V{1}",
		        this._Index,
		        this.Version);
			// Window texts are appended with no separator, e.g. "TP 2 V3" followed directly by
			// each window's "I=..." text; null entries are skipped.
			foreach (TimeWindow item in this.TimeWindowList)
			{
				if (item != null)
				{
					result += item.ToString();
				}
			}
			return result;
		}

		public TimeProfile()
		{
		}

		/// <summary>
		/// Runs the parameterless base constructor, so the profile gets a new collection created
		/// for version 1.
		/// </summary>
		public TimeProfile(byte index)
		{
			this._Index = index;
		}

		public TimeProfile(TimeWindowCollection timeWindowList, byte index)
			: base(timeWindowList)
		{
			this.TimeWindowList = timeWindowList;
			this._Index = index;
		}

		public int CompareTo(object obj)
		{
			TimeProfile tp = (TimeProfile)obj;
			// Ordering uses only the index; obj is cast directly, so it must be a TimeProfile.
			if (this.IndexInternal > tp.IndexInternal)
			{ 
				return 1;
			}
			if (this.IndexInternal == tp.IndexInternal)
			{
				return 0;
			}
			return -1;
		}
	}
}

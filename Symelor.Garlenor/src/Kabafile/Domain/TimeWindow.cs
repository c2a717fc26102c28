/*
 * One time window of a profile: an index, a weekday value, start and end hour and minute, an
 * active flag and three day-type flags (normal, special, holiday). The active and day-type flags
 * are packed into one flags byte whose layout depends on Version: version 3 adds a normal-day bit
 * and a 0x20 marker, other versions do not. BinaryData writes the window as an 8-byte record using
 * that flags byte. The internal flags constructor decodes such a byte through SetProperties, which
 * also infers the version from the marker.
 */
using System;

using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
	public class TimeWindow
	{
		byte _Index;
		public byte Index
		{
			get
			{
				return this._Index;
			}
			set
			{
				// Zero is rejected and every other byte value is stored; the (index, version)
				// constructor writes _Index directly and skips this check.
				if (value == 0)
				{
					throw new ArgumentException("'0' is not valid for this property", "TimeWindow.Index");
				}
				if (value > 0)
				{
					this._Index = value;
				}	
			}
		}

		public DayType DayTypes
		{
			get
			{
				// Each set bool contributes its DayType bit and an unset one contributes 0, so a
				// window with no day types yields 0.
				return
					((this._NormalDay ? DayType.NormalDay : 0) |
					(this._SpecialDay ? DayType.SpecialDay : 0) |
					(this._Holiday ? DayType.Holiday : 0));
			}
			set
			{
				// Each bool is true when its own bit is present in value, independent of the
				// others; any other bits are ignored.
				this._NormalDay = (((int)value & (int)DayType.NormalDay) > 0);
				this._SpecialDay = (((int)value & (int)DayType.SpecialDay) > 0);
				this._Holiday = (((int)value & (int)DayType.Holiday) > 0);
			}
		}

		bool _Holiday;
		public bool ValidOnHoliday
		{
			get
			{
				return this._Holiday;
			}
			set
			{
				this._Holiday = value;
			}
		}

		bool _SpecialDay;
		public bool ValidOnSpecialDay
		{
			get
			{
				return this._SpecialDay;
			}
			set
			{
				this._SpecialDay = value;
			}
		}

		bool _NormalDay;
		/// <summary>
		/// For internal use only
		/// </summary>
		public bool ValidOnNormalDay
		{
			get
			{
				return this._NormalDay;
			}
			set
			{
				this._NormalDay = value;
			}
		}

		bool _Active;
		/// <summary>
		/// For internal use only
		/// </summary>
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				this._Active = value;
			}
		}

		int _Version;
		public int Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				this._Version = value;
			}
		}

		/// <summary>
		/// The packed byte form of the active and day-type bools: reading encodes via GetFlags, and
		/// writing decodes via SetProperties, which overwrites Version as well.
		/// </summary>
		byte Flags
		{
			get
			{
				return this.GetFlags();
			}
			set
			{
				this.SetProperties(value);
			}
		}

		Days _Day;
		/// <summary>
		/// For internal use only
		/// </summary>
		public Days Day
		{
			get
			{
				return this._Day;
			}
			set
			{
				this._Day = value;
			}
		}

		public TimeRange StartEndTime
		{
			get
			{
				return new TimeRange((Time)StartTime, (Time)EndTime);
			}

			set 
			{
				// Only the hour and minute of each end survive, because the StartTime and EndTime
				// setters keep nothing else.
				this.StartTime = (DateTime)value.StartTime;
				this.EndTime = (DateTime)value.EndTime;
			}
		}

		public DateTime StartTime
		{
			get
			{
				// The date part is always the day of DateTime.MinValue (1 January of year 1) and
				// seconds are 0; only StartHour and StartMinute vary.
				DateTime dt = DateTime.MinValue; 
				return new DateTime(dt.Year, dt.Month, dt.Day, this.StartHour, this.StartMinute, 0);
			}
			set
			{
				// Date, seconds and Kind are discarded; Hour (0-23) and Minute (0-59) always fit
				// in a byte.
				this.StartHour = Convert.ToByte(value.Hour);
				this.StartMinute = Convert.ToByte(value.Minute);
			}
		}

		byte _StartHour;
		public byte StartHour
		{
			get
			{
				return this._StartHour;
			}
			set
			{
				this._StartHour = value;
			}
		}

		byte _StartMinute;
		public byte StartMinute
		{
			get
			{
				return this._StartMinute;
			}
			set
			{
				this._StartMinute = value;
			}
		}

		public DateTime EndTime
		{
			get
			{
				DateTime dt = DateTime.MinValue;
				return new DateTime(dt.Year, dt.Month, dt.Day, this.EndHour, this.EndMinute, 0);
			}
			set
			{
				this.EndHour = Convert.ToByte(value.Hour);
				this.EndMinute = Convert.ToByte(value.Minute);
			}
		}

		byte _EndHour;
		public byte EndHour
		{
			get
			{
				return this._EndHour;
			}
			set
			{
				this._EndHour = value;
			}
		}

		byte _EndMinute;
		public byte EndMinute
		{
			get
			{
				return this._EndMinute;
			}
			set
			{
				this._EndMinute = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		internal byte[] BinaryData
		{
			get 
			{
				// Writes seven single-byte fields in this order: index, flags, day, start hour,
				// start minute, end hour, end minute. The buffer holds 8 bytes, so the last one
				// stays 0. Flags depends on Version, so the same window serializes differently for
				// version 3 and for other versions.
				int ptr = 0;
				byte[] binaryTimeDate = new byte[8];
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.Index));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.Flags));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.Day));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.StartHour));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.StartMinute));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.EndHour));
				SystemLib.ByteToArray(binaryTimeDate, ref ptr, Convert.ToByte(this.EndMinute));
				return binaryTimeDate;
			}
		}

		public TimeWindow()
		{
			// Only _Active is set; every other field keeps its default: index 0, no day types,
			// 00:00 to 00:00 and version 0.
			this._Active = true;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public TimeWindow(byte index, bool active, bool validOnHoliday, bool validOnSpecialDay, bool validOnNormalDay,
			Days day, byte startHour, byte startMinute, byte endHour, byte endMinute)
		{
			// Index goes through its setter, so an index of 0 throws before any other argument is
			// checked; Day is also stored before the hour and minute range checks run.
			this.Index = index;
			this._SpecialDay = validOnSpecialDay;
			this._Holiday = validOnHoliday;
			this._NormalDay = validOnNormalDay;
			this.Day = day;
			// Hours must be 0-23 and minutes 0-59; each failing check throws ArgumentException
			// naming that parameter, and the first failing check wins.
			if (startHour > 23)
			{
				throw new ArgumentException("startHour out of range: " + startHour.ToString(), "startHour");
			}
			if (endHour > 23)
			{
				throw new ArgumentException("endHour out of range: " + endHour.ToString(), "endHour");
			}
			if (startMinute > 59)
			{
				throw new ArgumentException("startMinute out of range: " + startMinute.ToString(), "startMinute");
			}
			if (endMinute > 59)
			{
				throw new ArgumentException("endMinute out of range: " + endMinute.ToString(), "endMinute");
			}
			this.StartHour = startHour;
			this.StartMinute = startMinute;
			this.EndHour = endHour;
			this.EndMinute = endMinute;
			this._Active = active;
			// Marks the window as version 3, so GetFlags will encode the normal-day bit and the
			// 0x20 marker.
			this._Version = (int)FzHeadVersion.Version3;
		}

		public TimeWindow(byte index, int version)
		{
			// Stores the index and version directly, bypassing the zero-index check; day types and
			// times keep their defaults.
			this._Version = version;
			this._Index = index;
			this._Active = true;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public TimeWindow(byte index, bool validOnHoliday, bool validOnSpecialDay, Days day, byte startHour, byte startMinute,
			byte endHour, byte endMinute)
		{
			// There is no normal-day argument here, so _NormalDay stays false, and Version is set
			// to Version1 below.
			this.Index = index;
			this._SpecialDay = validOnSpecialDay;
			this._Holiday = validOnHoliday;
			this.Day = day;
			if (startHour > 23)
			{
				throw new ArgumentException("startHour out of range: " + startHour.ToString(), "startHour");
			}
			if (endHour > 23)
			{
				throw new ArgumentException("endHour out of range: " + endHour.ToString(), "endHour");
			}
			if (startMinute > 59)
			{
				throw new ArgumentException("startMinute out of range: " + startMinute.ToString(), "startMinute");
			}
			if (endMinute > 59)
			{
				throw new ArgumentException("endMinute out of range: " + endMinute.ToString(), "endMinute");
			}
			this.StartHour = startHour;
			this.StartMinute = startMinute;
			this.EndHour = endHour;
			this.EndMinute = endMinute;
			this._Version = (int)FzHeadVersion.Version1;
			this._Active = true;
		}

		/// <summary>
		/// For internal use
		/// </summary>
		internal TimeWindow(byte index, byte flags, Days day, byte startHour, byte startMinute,
			byte endHour, byte endMinute)
		{
            // Times are range-checked as in the public constructors. Flags is assigned last, so
            // SetProperties fills the active flag, all three day-type flags and Version from the
            // flags byte.
            this.Index = index;
			this.Day = day;
			if (startHour > 23)
			{
				throw new ArgumentException("startHour out of range: " + startHour.ToString(), "startHour");
			}
			if (endHour > 23)
			{
				throw new ArgumentException("endHour out of range: " + endHour.ToString(), "endHour");
			}
			if (startMinute > 59)
			{
				throw new ArgumentException("startMinute out of range: " + startMinute.ToString(), "startMinute");
			}
			if (endMinute > 59)
			{
				throw new ArgumentException("endMinute out of range: " + endMinute.ToString(), "endMinute");
			}
			this.StartHour = startHour;
			this.StartMinute = startMinute;
			this.EndHour = endHour;
			this.EndMinute = endMinute;
			this.Flags = flags;

		}

		/// <summary>
		/// The version 3 layout is normal 0x01, holiday 0x02, special 0x04 plus the marker 0x20;
		/// other versions use holiday 0x01 and special 0x02 with no normal-day bit. Active adds
		/// 0x80 in both. Example: an active version-3 window valid on normal days and holidays
		/// gives 0x01+0x02+0x20+0x80 = 0xA3, and an active older window valid on special days gives
		/// 0x02+0x80 = 0x82.
		/// </summary>
		byte GetFlags()
		{
			byte result = 0;
			if (this._Version == (int)FzHeadVersion.Version3)
			{
				if (this._NormalDay)
				{
					result += 0x01;
				}
				if (this._Holiday)
				{
					result += 0x02;
				}
				if (this._SpecialDay)
				{
					result += 0x04;
				}
				result += 0x20;
			}
			else
			{
				if (this._Holiday)
				{
					result = 0x01;
				}
				if (this._SpecialDay)
				{
					result += 0x02;
				}
			}
			if (this._Active)
			{
				result += 0x80;
			}
			return result;
		}

		/// <summary>
		/// Decodes a byte laid out as GetFlags builds it. Bit 0x20 selects Version3; without it
		/// Version2 is assumed, even if the window was built as Version1. The older layout has no
		/// normal-day bit, so that flag is set to true. Example: 0x82 decodes to Version2, active,
		/// special day, not holiday, normal day.
		/// </summary>
		void SetProperties(byte flags)
		{
			this._Holiday = false;
			this._SpecialDay = false;
			this._NormalDay = false;
			this._Version = (flags & 0x20) > 0 ? (int)FzHeadVersion.Version3 : (int)FzHeadVersion.Version2;
			this._Active = (flags & 0x80) > 0;
			if (this._Version < (int)FzHeadVersion.Version3)
			{
				this._Holiday = (flags & 0x01) > 0;
				this._SpecialDay = (flags & 0x02) > 0;
				this._NormalDay = true;
			}
			else
			{
				this._Holiday = (flags & 0x02) > 0;
				this._SpecialDay = (flags & 0x04) > 0;
				this._NormalDay = (flags & 0x01) > 0;
			}

		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public override string ToString()
		{
			string result;

			// Produces text such as "I=1 F=0xa3 <day>, 08:00 - 17:30, A=True, H=True, S=False".
			// Flags are lowercase hex without padding, and the normal-day value is appended only
			// for version 3.
			result = "I=" + this._Index.ToString() +
				" F=0x" + this.Flags.ToString("x") + " ";
			result += this.Day;
			result += ", " + this.StartHour.ToString("00");
			result += ":" + this.StartMinute.ToString("00") +
				" - " + this.EndHour.ToString("00") + ":" + this.EndMinute.ToString("00");
			result += ", A=" + this._Active;
			result += ", H=" + this._Holiday;
			result += ", S=" + this._SpecialDay;
			if (this._Version == (int)FzHeadVersion.Version3)
			{
				result += ", V3:N=" + this._NormalDay;
			}
			return result;
		}
	}
}

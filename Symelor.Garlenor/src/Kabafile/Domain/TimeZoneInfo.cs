/*
 * Obsolete stub for the former time-zone lookups. Every static method ignores its index and
 * returns null or 0, and the attributes point callers to WorldTimeZone.
 */
using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use only
	/// </summary>
	[Obsolete("use class WorldTimeZone")]
	internal class TimeZoneInfo
	{
		[Obsolete("use class WorldTimeZone")]
		public TimeZoneInfo()
		{
		}

		[Obsolete("Not available anymore")]
		internal static DaylightSavingTimeRule GetDaylightSavingTimeRule(int timezoneIndex)
		{
			return null;
		}

		[Obsolete("Not available anymore")]
		internal static int TimeZoneOffset(int timezoneIndex)
		{
			return 0;
		}

		[Obsolete("Not available anymore")]
		internal static int TimeZoneDelta(int timezoneIndex)
		{
			return 0;
		}
	}
}

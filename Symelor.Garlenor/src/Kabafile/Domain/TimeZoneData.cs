using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use only
	/// </summary>
	[Obsolete("use class WorldTimeZone")]
	public class TimeZoneData
	{
		/// <summary>
		/// For internal use only
		/// </summary>
		[Obsolete("use class WorldTimeZone")]
		public short TimeZoneOffset
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Obsolete("use class WorldTimeZone")]
		public ushort TimeZoneDelta
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Obsolete("use class WorldTimeZone")]
		public ushort TimeZoneIndex
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public TimeZoneData()
		{
		}

		[Obsolete("use class WorldTimeZone")]
		public TimeZoneData(int timeZoneIndex)
		{
		}

		[Obsolete("use class WorldTimeZone")]
		public TimeZoneData(short timeZoneOffset, ushort timeZoneDelta, ushort timeZoneIndex)
		{
		}
	}
}

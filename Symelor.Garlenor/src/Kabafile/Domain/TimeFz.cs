/*
 * Abstract base that owns a TimeWindowCollection and exposes its version. The Version property
 * reads and writes straight through to that collection, so the _Version field only records the
 * version the object was built with. Each constructor either adopts a given collection or creates
 * a new one for version 1 or for a given version.
 */
using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use only
	/// </summary>
	public abstract class TimeFZ
	{
		int _Version;

		public virtual int Version
		{
			get { return TimeWindowList.Version; }
			set { TimeWindowList.Version = value; }
		}

		TimeWindowCollection _TimeWindowList;
		public TimeWindowCollection TimeWindowList
		{
			get
			{
				return this._TimeWindowList;
			}
			set
			{
				this._TimeWindowList = value;
			}
		}

		public TimeFZ( TimeWindowCollection timeWindowList)
		{
			this._Version = timeWindowList.Version;
			this.TimeWindowList = timeWindowList;
		}

		public TimeFZ()
		{
			this._Version = 1;
			this.TimeWindowList = new TimeWindowCollection(this._Version);
		}

		public TimeFZ(int version)
		{
			this._Version = version;
			this.TimeWindowList = new TimeWindowCollection(this._Version);
		}
	}
}

/*
 * Describes a world time zone by index, GMT offset in minutes, daylight-saving rule and
 * designation, and converts between UTC and its local time. A static catalog of all zones is
 * loaded once, on first use of WorldTimeZones or GetWorldTimeZone. The source is a
 * WorldTimeZones.xml file beside the entry assembly or, failing that, an embedded resource. The
 * catalog is held both as a list sorted by index and as a dictionary keyed by index.
 * WorldTimeZoneCollection is the list type used for that catalog and for the copies handed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// For internal use
	/// </summary>
	public class WorldTimeZone : IComparable<WorldTimeZone>
    {
        #region Fields 
		ushort _Index;
		int _GmtDeviation;
		DaylightSavingTimeRule _Dstr;
		string _Designation;
        #endregion

		/// <summary>
		/// Both static members are filled together by LoadWorldTimeZones; a null list means the
		/// catalog has not been loaded yet.
		/// </summary>
		static WorldTimeZoneCollection _WorldTimeZones;
		static Dictionary<ushort, WorldTimeZone> _WorldTimeZonesDictionary;

        #region Properties 
		public ushort Index
		{
			get
			{
				return this._Index;
			}
			set
			{
				this._Index = value;
			}
		}

		public TimeSpan GmtDeviation
		{
			get
			{
				// The stored offset is in minutes: 330 becomes 5 hours 30 minutes, and -60 becomes
				// minus one hour.
				return new TimeSpan(0, this._GmtDeviation, 0);
			}
		}

		public DaylightSavingTimeRule DaylightSavingTimeRule
		{
			get
			{
				return this._Dstr;
			}
			set
			{
				this._Dstr = value;
			}
		}

		public DateTime Now
		{
			get
			{
				return this.LocalDateTime(DateTime.UtcNow);
			}
		}

		public string Designation
		{
			get
			{
				return this._Designation;
			}
		}

		public string DisplayName
		{
			get
			{
				TimeSpan gmt = this.GmtDeviation;
				string sign = null;
				// A zero offset prints just "(GMT)"; otherwise the sign is followed by absolute
				// hours and minutes, e.g. -330 minutes gives "(GMT-05:30)" followed by the
				// designation.
				if (gmt.TotalMinutes == 0.0)
				{
					return string.Format("(GMT) {0}", this._Designation);
				}
				if (gmt.TotalMinutes < 0.0)
				{
					sign = "-";
				}
				else
				{
					sign = "+";
				}
				return string.Format(
					"(GMT{0}{1:00}:{2:00}) {3}",
					sign,
					Math.Abs(this.GmtDeviation.Hours),
					Math.Abs(this.GmtDeviation.Minutes),
					this._Designation);
			}
		}

		public static WorldTimeZoneCollection WorldTimeZones
		{
			get
			{
				Initialize();
				// Returns a new list each time, so callers can reorder or change it without
				// touching the catalog; the zone objects inside are still shared.
				return new WorldTimeZoneCollection(_WorldTimeZones);
			}
		}
        #endregion

        public int CurrentHash
        {
            get
            {
                // Depends only on Index, as does CompareTo.
                return (this.Index.GetHashCode());
            }
        }

        #region Constructors 
		/// <summary>
		/// Leaves offset 0 and no DST rule or designation; catalog zones come from the internal
		/// constructor instead.
		/// </summary>
		public WorldTimeZone()
		{
		}

		internal WorldTimeZone(ushort index, int gmt, DaylightSavingTimeRule dstr, string designation)
		{
			this._Index = index;
			this._GmtDeviation = gmt;
			this._Dstr = dstr;
			this._Designation = designation;
		}
        #endregion

        #region Methods 
		public static WorldTimeZone GetWorldTimeZone(ushort index)
		{
			Initialize();
			// Returns null for an index not in the catalog; a duplicate index in the source data
			// resolves to the first zone read.
			if (_WorldTimeZonesDictionary.ContainsKey(index))
			{
				return _WorldTimeZonesDictionary[index];
			}
			return null;
		}

		public override string ToString()
		{
			return this.DisplayName;
		}

		public DateTime LocalDateTime(DateTime utc)
		{
			// Standard local time is UTC plus the offset; the DST rule is checked against that
			// standard time and, when it applies, adds exactly one hour. Example: offset +60 at
			// 12:00 UTC gives 13:00, then 14:00 when the rule applies.
			DateTime dt = utc + this.GmtDeviation;
			if (this._Dstr.DstRuleApplies(dt))
			{
				dt = dt + new TimeSpan(1, 0, 0);
			}
			return dt;
		}

		public DateTime UtcDateTime(DateTime localDateTime)
		{
			// Only Unspecified or Local inputs are accepted; a Utc value throws.
			if ((localDateTime.Kind != DateTimeKind.Unspecified) && (localDateTime.Kind != DateTimeKind.Local))
			{
				throw new ArgumentException("The Kind of the specified date and time is not Unspecified or  Local but is " + localDateTime.Kind.ToString());
			}
			// First assumes standard time, then converts back; if the round trip misses the input,
			// DST was in effect and one more hour is subtracted. Example: with offset +60 and
			// local 14:00 in DST, 13:00 maps back to 15:00, so the result is 12:00, which maps to
			// 14:00. DateTime equality ignores Kind, so the Utc value compares with an Unspecified
			// input.
			DateTime dt = DateTime.SpecifyKind(localDateTime - this.GmtDeviation, DateTimeKind.Utc);
			if (this.LocalDateTime(dt) != localDateTime)
			{
				dt = dt - new TimeSpan(1, 0, 0);
			}
			return dt;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public int CompareTo(WorldTimeZone other)
		{
			// Any zone sorts after null; otherwise zones sort by Index, which is the order
			// LoadWorldTimeZones sorts the catalog into.
			if (other == null)
			{
				return 1;
			}
			return this.Index.CompareTo(other.Index);
		}

		static void Initialize()
		{
			// Loads only while the list is still null, so the file or resource is read once.
			if (_WorldTimeZones == null)
			{
				LoadWorldTimeZones();
			}
		}

		static void LoadWorldTimeZones()
		{
			_WorldTimeZones = new WorldTimeZoneCollection();
			_WorldTimeZonesDictionary = new Dictionary<ushort, WorldTimeZone>();

			// Auto conformance accepts either a document or a fragment; whitespace and comments
			// are skipped.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Auto;
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;

			XmlReader reader;

			Assembly assembly = Assembly.GetEntryAssembly();
			string assemblyLocation = null;
			if (assembly != null)
			{
				// The file beside the entry assembly takes precedence. With no entry assembly the
				// path stays null, File.Exists returns false and the embedded resource is used.
				assemblyLocation = new FileInfo(assembly.Location).DirectoryName + @"\WorldTimeZones.xml";
			}
			if (File.Exists(assemblyLocation))
			{
				reader = XmlReader.Create(assemblyLocation, settings);
			}
			else
			{
				reader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream("Symelor.Garlenor.SmartCom.Resources.WorldTimeZones.xml"), settings);
			}
			while (reader.Read())
			{
				// Only WorldTimeZone elements that have attributes are read; each supplies an
				// index, a GMT offset in minutes, DST start and end parts, and a designation.
				if ((reader.AttributeCount > 0) && (reader.Name.Equals("WorldTimeZone")))
				{
					string index = reader.GetAttribute("Index");
					string gmt = reader.GetAttribute("GMT");
					string sDay = reader.GetAttribute("SDay");
					string sWeek = reader.GetAttribute("SWeek");
					string sHour = reader.GetAttribute("SHour");
					string sMonth = reader.GetAttribute("SMonth");
					string eDay = reader.GetAttribute("EDay");
					string eWeek = reader.GetAttribute("EWeek");
					string eHour = reader.GetAttribute("EHour");
					string eMonth = reader.GetAttribute("EMonth");
					string designation = reader.GetAttribute("Designation");
					DaylightSavingTimeDate start;
					try
					{
						start = new DaylightSavingTimeDate(sMonth, sWeek, sDay, sHour);
					}
					catch (Exception ex)
					{
						if (Logger.IsOn)
						{
							Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "WorldTimeZoneCollection DST Start: " + ex.Message + "\n" + ex.StackTrace);
						}
						// A DST start or end that cannot be parsed is logged and replaced by a
						// default DaylightSavingTimeDate, so the zone is still added.
						start = new DaylightSavingTimeDate();
					}
					DaylightSavingTimeDate end;
					try
					{
						end = new DaylightSavingTimeDate(eMonth, eWeek, eDay, eHour);
					}
					catch (Exception ex)
					{
						if (Logger.IsOn)
						{
							Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "WorldTimeZoneCollection DST End: " + ex.Message + "\n" + ex.StackTrace);
						}
						end = new DaylightSavingTimeDate();
					}
					try
					{
						// An unparsable index or offset throws before either Add, so the zone is
						// logged and skipped. The list is added to before the dictionary, so a
						// duplicate index makes the dictionary Add throw and leaves that zone in
						// the list but not in the dictionary.
						WorldTimeZone wtz = new WorldTimeZone(Convert.ToUInt16(index, 10), Convert.ToInt32(gmt, 10), new DaylightSavingTimeRule(start, end), designation);
						_WorldTimeZones.Add(wtz);
						_WorldTimeZonesDictionary.Add(wtz.Index, wtz);
					}
					catch (Exception ex)
					{
						if (Logger.IsOn)
						{
							Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "WorldTimeZoneCollection Zone: " + ex.Message + "\n" + ex.StackTrace);
						}
					}
				}
			}
			// Sorts by Index through CompareTo, so the catalog order does not depend on the XML
			// order.
			_WorldTimeZones.Sort();
		}
        #endregion

    }

	/// <summary>
	/// For internal use only
	/// </summary>
	public class WorldTimeZoneCollection : List<WorldTimeZone>
	{
		public WorldTimeZoneCollection()
		{
		}

		/// <summary>
		/// Copy constructor: a new list holding the same zone objects in the same order.
		/// </summary>
		public WorldTimeZoneCollection(WorldTimeZoneCollection collection)
			: base(collection)
		{
		}
	}
}

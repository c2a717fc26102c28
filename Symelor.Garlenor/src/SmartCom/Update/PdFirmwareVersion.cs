/*
 * Reads a firmware identifier by fixed character positions: 0–2 family ("KEF"), 3 type, 4–5 major,
 * 7–8 minor, 9 build flavour, 10 display type. For example, "KEF_01.25SA" gives ProgrammerV3,
 * User, 1.25, SmartComRelease, BatronLatin1. Strings shorter than 11 characters are replaced by a
 * placeholder, so every index read stays in range. CheckCompatibility combines type, display,
 * family and flavour, and VersionValid checks Version against a static range shared by all
 * instances.
 */
using System;

namespace Symelor.Garlenor.SmartCom.Update
{
	public class PdFirmwareVersion : IComparable
	{
		//The Version Interface 

		public enum FwFamily
		{
			ProgrammerV3,
			Unkown
		}

		public enum FwType
		{
			User,
			Fabrication,
			Unkown
		}

		public enum FwAdditionalVersionInfo
		{
			SmartComTest,
			SmartComRelease,
			HostmodeTest,
			HostmodeRelease,
			RemoteTest,
			RemoteRelease,
			Language,
			Unkown
		}

		public enum FwDisplayType
		{
			BatronLatin1,
			Unkown
		}

		//Constants

		private const String _DefaultMinimalVersion = "1.20";
		private const String _DefaultMaximalVersion = "1.99";

		//Variables

		private string _VersionString;
		/// <summary>
		/// Static and settable through the internal properties, so a change applies to every
		/// instance's VersionValid.
		/// </summary>
		private static String _MinimalVersion = _DefaultMinimalVersion;
		private static String _MaximalVersion = _DefaultMaximalVersion;


		internal static Version MinimalVersion
		{
			get { return new Version(_MinimalVersion); }
			set { _MinimalVersion = value.ToString(); }
		}

		internal static Version MaximalVersion
		{
			get { return new Version(_MaximalVersion); }
			set { _MaximalVersion = value.ToString(); }
		}

		internal bool VersionValid
		{
			get
			{
				// Version compares component by component, so "01.05" (1.5) falls below 1.20 and
				// is rejected, while 1.25 passes; both bounds are inclusive.
				if (Version < new Version(_MinimalVersion))
					return false;
				if (Version > new Version(_MaximalVersion))
					return false;
				return true;
			}
		}

		public FwFamily FirmwareFamily
		{
			get
			{
				/* Currently Programmer V3 is the only
				 * family*/
				if (_VersionString.Substring(0,3).CompareTo("KEF") == 0)
				{
					return FwFamily.ProgrammerV3;
				}
				return FwFamily.Unkown;
			}
		}

		public FwType FirmwareType
		{
			get
			{
				// '_' marks a user build, 'F' a fabrication build, and any other character gives
				// Unkown.
				switch (_VersionString[3])
				{
					case 'F':
						return FwType.Fabrication;
					case '_':
						return FwType.User;
					default:
						return FwType.Unkown;
				}
			}
		}

		public Version Version
		{
			get
			{
				// Index 6 holds the separator and is skipped; the two digit pairs are rejoined
				// with a dot.
				String major = _VersionString.Substring(4,2);
				String minor = _VersionString.Substring(7,2);
				try
				{
					return new Version(major + "." + minor);
				}
				catch
				{
					// A non-numeric pair such as "AB" makes the Version constructor throw, which
					// is reported here as 0.0 and so fails VersionValid.
					return new Version("0.0");
				}
			}
		}

		public FwAdditionalVersionInfo AdditionalVersionInfo
		{
			get
			{
				switch (_VersionString[9])
				{
					case 'T':
						return FwAdditionalVersionInfo.SmartComTest;
					case 'S':
						return FwAdditionalVersionInfo.SmartComRelease;
					case 'I':
						return FwAdditionalVersionInfo.HostmodeTest;
					case 'H':
						return FwAdditionalVersionInfo.HostmodeRelease;
					case 'L':
						return FwAdditionalVersionInfo.Language;
					case 'R':
						return FwAdditionalVersionInfo.RemoteRelease;
					case 'Q':
						return FwAdditionalVersionInfo.RemoteTest;
					default:
						return FwAdditionalVersionInfo.Unkown;
				}
			}
		}

		public FwDisplayType DisplayType
		{
			get
			{
				switch (_VersionString[10])
				{
					case 'A':
						return FwDisplayType.BatronLatin1;
					default:
						return FwDisplayType.Unkown;
				}
			}
		}

		public PdFirmwareVersion(string versionString)
		{
			if (versionString.Length < 11)
				_VersionString = "____00.00T__";
			else
				_VersionString = versionString;
		}

		public override string ToString()
		{
			return _VersionString;
		}

		public bool CheckCompatibility(PdFirmwareVersion version)
		{
			// When either side is a Language build, type and display may differ, but the family
			// and flavour checks below still apply.
			bool specialCase = false;
			/* This is a special case: Loading newer languages into older 
			 * firmwares are OK if only the language is newer, but not the 
			 * version. */
			if ((AdditionalVersionInfo == FwAdditionalVersionInfo.Language) ||
				(version.AdditionalVersionInfo ==
				 FwAdditionalVersionInfo.Language))
				specialCase = true;

			if (!specialCase)
			{
				//Check firmware type compatibility (User/Fabrication)
				if (FirmwareType.CompareTo(version.FirmwareType) != 0)
					return false;

				//Check display type compatibility
				if (DisplayType.CompareTo(version.DisplayType) != 0)
					return false;
			}
			//Check firmware family compatibility
			if (FirmwareFamily.CompareTo(version.FirmwareFamily) != 0)
				return false;

            return (CheckAdditionalVersionInfo(AdditionalVersionInfo, version.AdditionalVersionInfo));
		}

        private bool CheckAdditionalVersionInfo(FwAdditionalVersionInfo v1,
            FwAdditionalVersionInfo v2)
        {
            // A Remote build, test or release, matches only another Remote build.
            if ((v1 == FwAdditionalVersionInfo.RemoteRelease) ||
                (v1 == FwAdditionalVersionInfo.RemoteTest))
            {
                return ((v2 == FwAdditionalVersionInfo.RemoteRelease) ||
                    (v2 == FwAdditionalVersionInfo.RemoteTest));
            }
            else
            {
                // In this branch v1 is never a Remote value, so a Remote v2 yields false and every
                // other pairing yields true.
                if ((v2 == FwAdditionalVersionInfo.RemoteRelease) ||
                    (v2 == FwAdditionalVersionInfo.RemoteTest))
                    if ((v1 == FwAdditionalVersionInfo.RemoteRelease) ||
                        (v1 == FwAdditionalVersionInfo.RemoteTest))
                        return true;
                    else
                        return false;
                return true;
            }
        }


		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Only the numeric Version is compared; null or any other type counts as equal and
			// returns 0.
			PdFirmwareVersion x = obj as PdFirmwareVersion;
			if (x != null)
				return Version.CompareTo(x.Version);
			return 0;
		}

		#endregion
	}
}

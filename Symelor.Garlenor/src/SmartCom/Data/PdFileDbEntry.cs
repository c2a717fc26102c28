/*
 * Holds one file record of the file database: a logical actuator name paired with a short FAT file
 * name, packed into a 54-byte record. The byte constructor and BinaryData convert to and from the
 * stored record. RootKey picks the bucket in the owning database's entry collection, and Equals
 * decides matches inside that bucket. Identity rests on the logical name only, so a probe built
 * with an empty FAT name still finds a stored entry.
 */
#region Using defines
using System;
using System.IO;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Control;
#endregion
namespace Symelor.Garlenor.SmartCom.Data
{
	/// <summary>
	/// This structure represents a single entry for a file file in the file database
	/// </summary>
	internal class PdFileDbEntry : PdDbEntry, IComparable
	{
		#region "Member variables"
		ActuatorName _LongName;
		string _FatName;
		#endregion

		#region "Constants"
		public const int EntrySizeConst = 54;
		#endregion

		#region "Construction & Destruction"
		public PdFileDbEntry()
		{
			_FatName = "";
			_LongName = new ActuatorName("EMPTY");
		}
		/// <summary>
		/// This constructor creates an file entry
		/// </summary>
		/// <param name="logicalName"></param>
		/// <param name="fatName"></param>
		public PdFileDbEntry(ActuatorName logicalName, string fatName)
		{
			// Only the file-name part is kept, e.g. "D:\KP\A1.KDB" becomes "A1.KDB"; this path
			// skips the 12-character cut done by the FatName setter.
			_FatName = Path.GetFileName(fatName);
			_LongName = logicalName;
		}

		public PdFileDbEntry(byte[] data)
		{
			int pos = 0;
			// The record starts with a 32-character logical name, then the FAT name; assigning
			// through FatName cuts the FAT name to 12 characters.
			this.LongName = new ActuatorName(SystemLib.ArrayToString(data, ref pos, 32));
			this.FatName = SystemLib.ArrayToString(data, ref pos, 13);
		}
		#endregion

		#region "Properties"

		#region "Overridden"
		public override int EntrySize
		{
			get { return PdFileDbEntry.EntrySizeConst; }
		}
		public override UInt16 RootKey
		{
			get
			{
				// The bucket index is the uppercased first character minus 32, so "valve" gives
				// 'V' (86) and bucket 54; the name must be non-empty.
				return (UInt16)(Convert.ToUInt16(_LongName.Name.ToUpper()[0]) - 32);
			}
		}
		public override string ComparableElement
		{
			get
			{
				return LongName.ToString();
			}
		}
		public override byte[] BinaryData
		{
			get
			{
				byte[] data = new byte[PdFileDbEntry.EntrySizeConst];
				int pos = 0;
				SystemLib.StringToArray(data, ref pos, LongName.ToString(), 32, '\0');
				SystemLib.StringToArray(data, ref pos, this.FatName, 12, '\0');
				return data;
			}
		}
		#endregion

		public ActuatorName LongName
		{
			get { return _LongName; }
			set { _LongName = value; }
		}
		public string FatName
		{
			set
			{
				value = SystemLib.TrimString(value);
				if (value.Length > 12)
				{
					// e.g. "ABCDEFGHIJKLMN" keeps "ABCDEFGHIJKL".
					_FatName = value.Substring(0, 12);
				}
				else
				{
					_FatName = value;
				}
			}
			get { return _FatName; }
		}
		public byte[] BinaryEntry
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region "Overridden methods"
		public override bool Equals(object obj)
		{
			PdFileDbEntry entry = obj as PdFileDbEntry;
			// Only the logical name counts, so two entries with different FAT names are equal;
			// GetHashCode and CompareTo use the same key.
			return this.LongName.ToString().Equals(entry.LongName.ToString());
		}

		public override int GetHashCode()
		{
			return this.LongName.ToString().GetHashCode();
		}
		#endregion
		#region IComparable Members

		public int CompareTo(object obj)
		{
			PdFileDbEntry entry = obj as PdFileDbEntry;
			return this.LongName.ToString().CompareTo(entry.LongName.ToString());
		}
		#endregion
	}
}

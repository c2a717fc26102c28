/*
 * Describes one keyplan record: a keyplan name, its directory and a designation, bounded to 12, 12
 * and 20 characters and packed into a 54-byte record. Setters truncate on assignment and getters
 * trim, while the byte constructor loads the fields raw from the record. RootKey and Equals work
 * on the keyplan name only, so the keyplan database can find an entry from a probe that carries
 * only the name.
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
	/// This structure describes a single keyplan entry in the database
	/// </summary>
	internal class PdKeyplanDbEntry : PdDbEntry, IComparable
	{
		#region "Member variables"
		string _Designation;
		string _Directory;
		string _Keyplan;
		#endregion

		#region "Constants"
		public const int EntrySizeConst = 54;
		#endregion

		#region "Properties"
		public string Designation
		{
			get { return SystemLib.TrimString(_Designation); }
			set
			{
				// Values up to 20 characters are kept whole and longer ones are cut, so a
				// 25-character text keeps its first 20; a null value throws here.
				if (value.Length < 21)
				{
					_Designation = value;
				}
				else
				{
					_Designation = value.Substring(0, 20);
				}
			}
		}
		public string Directory
		{
			get { return SystemLib.TrimString(_Directory); }
			set
			{
				if (value.Length < 13)
				{
					_Directory = value;
				}
				else
				{
					_Directory = value.Substring(0, 12);
				}
			}
		}
		public string Keyplan
		{
			get { return SystemLib.TrimString(_Keyplan); }
			set
			{
				if (value.Length < 13)
				{
					_Keyplan = value;
				}
				else
				{
					_Keyplan = value.Substring(0, 12);
				}
			}
		}

		#region "Overridden"
		public override byte[] BinaryData
		{
			get
			{
				byte[] data = new byte[PdKeyplanDbEntry.EntrySizeConst];
				int pos = 0;
				// The fields take 13, 13 and 21 bytes, one more than each setter's limit, filling
				// 47 of the 54 bytes; the rest stay zero.
				SystemLib.StringToArray(data, ref pos, this.Keyplan, 13, '\0');
				SystemLib.StringToArray(data, ref pos, this.Directory, 13, '\0');
				SystemLib.StringToArray(data, ref pos, this.Designation, 21, '\0');
				return data;
			}
		}
		public override string ComparableElement
		{
			get
			{
				return Keyplan;
			}
		}
		public override int EntrySize
		{
			get { return PdKeyplanDbEntry.EntrySizeConst; }
		}

		public override UInt16 RootKey
		{
			get
			{
				// Uses the stored raw name: the default "none" gives 'N' (78) minus 32, which is
				// bucket 46.
				return (UInt16)(Convert.ToUInt16(_Keyplan.ToUpper()[0]) - 32);
			}
		}
		#endregion

		#endregion

		#region "Construction & Destruction"
		public PdKeyplanDbEntry()
		{
			// PdKeyplanDb replaces these defaults when it fills in an entry for AddKeyplan or
			// RemoveKeyplan; GetKeyplanInfo sets only Keyplan.
			_Keyplan = "none";
			_Directory = "KEYPLAN";
			_Designation = "Default";
		}
		public PdKeyplanDbEntry(byte[] data)
		{
			int pos = 0;
			// Fields are read in write order straight into the backing fields, bypassing the
			// setters' length checks.
			_Keyplan = SystemLib.ArrayToString(data, ref pos, 13);
			_Directory = SystemLib.ArrayToString(data, ref pos, 13);
			_Designation = SystemLib.ArrayToString(data, ref pos, 21);
		}
		#endregion

		#region "Overridden methods"
		public override bool Equals(object obj)
		{
			PdKeyplanDbEntry entry = obj as PdKeyplanDbEntry;
			return _Keyplan.Equals(entry.Keyplan);
		}

		public override int GetHashCode()
		{
			return _Keyplan.GetHashCode();
		}
		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			PdKeyplanDbEntry entry = obj as PdKeyplanDbEntry;
			return _Keyplan.CompareTo(entry.Keyplan);
		}

		#endregion
	}
}

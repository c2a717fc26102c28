/*
 * Fixed 272-byte header of the main database file. It holds a 6-byte version, 63 four-byte slot
 * entries (first key and entry count), one sorting-valid byte and a two-byte MaxKey. BinaryHeader
 * writes this layout, and the byte-array constructor parses it in the same order.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
	internal class PdDbHeader
	{
		#region Flags

		private byte[] _Version; //CDB file version

		private PdDbHeaderEntry[] _Entries;

		private bool _SortingValid; //sort values are valid

		private ushort _MaxKey; //number of entries in database (addr of end)

		#endregion

		#region Properties

		public byte[] Version
		{
			get
			{
				return _Version;
			}
		}

		public PdDbHeaderEntry[] Entries
		{
			get
			{
				return _Entries;
			}
		}

		public bool SortingValid
		{
			get
			{
				return _SortingValid;
			}
			set
			{
				// The setter stores its value, so this flag can be set or cleared through the
				// property.
				_SortingValid = value;
			}
		}

		public ushort MaxKey
		{
			get
			{
				return _MaxKey;
			}
			set
			{
				_MaxKey = value;
			}
		}

		public byte[] BinaryHeader
		{
			get
			{
				byte[] data = new byte[HeaderSize];
				int idx = 0;

				SystemLib.ArrayToArray(data, ref idx, _Version);
				foreach (PdDbHeaderEntry entry in _Entries)
				{
					SystemLib.ArrayToArray(data, ref idx, entry.BinaryEntry);
				}
				// The flag is stored as a single byte, 1 or 0.
				if (_SortingValid)
				{
					SystemLib.ByteToArray(data, ref idx, 0x01);
				}
				else
				{
					SystemLib.ByteToArray(data, ref idx, 0x00);
				}
				SystemLib.UShortToArray(data, ref idx, _MaxKey);

				return data;
			}
		}
		#endregion

		#region Constants

		/// <summary>
		/// The layout uses 6 + 63 × 4 + 1 + 2 = 261 bytes. The remaining 11 bytes of the 272 are
		/// left zero when written.
		/// </summary>
		public const int HeaderSize = 272;
		public const int HeaderEntryNb = 63;
		#endregion

		#region Constructors

		public PdDbHeader(byte[] data)
		{
			if (data.Length < HeaderSize)
			{
				// Shorter input is rejected before parsing. Bytes past 272 are ignored.
				throw new ArgumentException("data to short");
			}

			int idx = 0;
			// Reads six version bytes, then 63 key/count pairs, matching the write order of
			// BinaryHeader.
			_Version = SystemLib.ArrayToArray(data, ref idx, 6);
			_Entries = new PdDbHeaderEntry[HeaderEntryNb];
			for (int i = 0; i < HeaderEntryNb; i++)
			{
				ushort key = SystemLib.ArrayToUShort(data, ref idx);
				ushort entryNb = SystemLib.ArrayToUShort(data, ref idx);
				_Entries[i] = new PdDbHeaderEntry(key, entryNb);
			}

			// Any non-zero byte counts as sorted, though BinaryHeader writes only 0 or 1.
			if (SystemLib.ArrayToByte(data, ref idx) > 0x00)
			{
				_SortingValid = true;
			}
			else
			{
				_SortingValid = false;
			}
			_MaxKey = SystemLib.ArrayToUShort(data, ref idx);
		}

		/// <summary>
		/// Slots start at key 0xFFFF with no entries, sorting is marked invalid, and MaxKey stays
		/// 0.
		/// </summary>
		public PdDbHeader()
		{
			_Version = new byte[6];
			_Entries = new PdDbHeaderEntry[HeaderEntryNb];
			for (int i = 0; i < HeaderEntryNb; i++)
			{
				_Entries[i] = new PdDbHeaderEntry();
			}
			_SortingValid = false;
		}
		#endregion
	}
}

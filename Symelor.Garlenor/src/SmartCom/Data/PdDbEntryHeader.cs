/*
 * Fixed 10-byte record placed before each database entry. It holds five ushorts: the entry's key,
 * its flags, its root key and the keys of its next and previous neighbours. BinaryData writes them
 * in the order PKey, Flags, RootKey, Next, Prev, and the byte-array constructor reads them back in
 * that same order.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
	internal class PdDbEntryHeader
	{
		#region Flags

		private ushort _PKey; //index in database										// I1303 

		private ushort _Flags; //entry flags

		private ushort _RootKey; //entry type, choose garlenorPD.FILEID_??????

		private ushort _Next; //next index in database

		private ushort _Prev; //previous index in database

		#endregion

		#region Properties

		public ushort PKey
		{
			get
			{
				return _PKey;
			}
			set
			{
				_PKey = value;
			}
		}

		public ushort Flags
		{
			get
			{
				return _Flags;
			}
			set
			{
				_Flags = value;
			}
		}

		public ushort RootKey
		{
			get
			{
				return _RootKey;
			}
			set
			{
				_RootKey = value;
			}
		}

		public ushort Next
		{
			get
			{
				return _Next;
			}
			set
			{
				_Next = value;
			}
		}

		public ushort Prev
		{
			get
			{
				return _Prev;
			}
			set
			{
				_Prev = value;
			}
		}

		public byte[] BinaryData
		{
			get
			{
				byte[] data = new byte[EntryHeaderSize];
				int idx = 0;

				SystemLib.UShortToArray(data, ref idx, _PKey);
				SystemLib.UShortToArray(data, ref idx, _Flags);
				SystemLib.UShortToArray(data, ref idx, _RootKey);
				SystemLib.UShortToArray(data, ref idx, _Next);
				SystemLib.UShortToArray(data, ref idx, _Prev);

				return data;
			}
		}
		#endregion

		#region Constants

		/// <summary>
		/// Five ushorts at two bytes each. This must match the number of fields BinaryData writes.
		/// </summary>
		public const int EntryHeaderSize = 10;
		#endregion
		#region Constructors

		public PdDbEntryHeader()
		{
		}

		/// <summary>
		/// Parsing starts at offset 0, so the array must begin at the header and hold at least 10
		/// bytes.
		/// </summary>
		public PdDbEntryHeader(byte[] data)
		{
			int idx = 0;

			_PKey = SystemLib.ArrayToUShort(data, ref idx);
			_Flags = SystemLib.ArrayToUShort(data, ref idx);
			_RootKey = SystemLib.ArrayToUShort(data, ref idx);
			_Next = SystemLib.ArrayToUShort(data, ref idx);
			_Prev = SystemLib.ArrayToUShort(data, ref idx);
		}
		#endregion
	}
}

using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
	internal class PdDbHeaderEntry
	{
		#region Flags

		public ushort _Key; //where entry begins

		/// <summary>
		/// The two fields are written as key first, then count, 4 bytes in all.
		/// </summary>
		public ushort _EntryNb; //how many entries in this "pdDbRoot"

		#endregion

		#region Properties

		public byte[] BinaryEntry
		{
			get
			{
				byte[] data = new byte[4];
				int idx = 0;

				SystemLib.UShortToArray(data, ref idx, _Key);
				SystemLib.UShortToArray(data, ref idx, _EntryNb);

				return data;
			}
		}
		#endregion
		#region Constructors

		public PdDbHeaderEntry()
		{
			_EntryNb = 0;
			// An empty slot gets key 0xFFFF and count 0; Save keeps these for slots with no
			// entries.
			_Key = 0xFFFF; //big values are better for compare
		}

		public PdDbHeaderEntry(ushort key, ushort entryNb)
		{
			_Key = key;
			_EntryNb = entryNb;
		}
		#endregion
	}
}

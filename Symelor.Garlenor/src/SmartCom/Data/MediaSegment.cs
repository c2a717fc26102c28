/*
 * Base for a media data segment. It holds segment metadata, an optional search string and a raw
 * byte buffer of fixed size. AttachData fills the buffer in order, and Reset clears it for reuse.
 */
namespace Symelor.Garlenor.SmartCom.Data
{
	using System;
	using Symelor.Garlenor.Kabafile.Domain;
	using Symelor.Garlenor.SmartCom.Control;


	/// <summary>
	/// Summary description for MediaSegment.
	/// </summary>
	public abstract class MediaSegment
	{
		protected uint			_SegmentLength;
		protected uint			_WriteProtectionLength;
		protected uint			_WriteProtectionAddress;
		protected ushort		_SegmentNumber;
		protected byte[]		_SearchString;
		protected byte[]		_Data;
		protected byte[]		_DataRaw;
		protected int			_DataWriteIndex;

		[System.ComponentModel.Category("Segment")]
		public uint Length 
		{
			get {return _SegmentLength;}
			set {_SegmentLength = value;}
		}

		[System.ComponentModel.Category("Segment")]
		public uint WriteProtectionLength 
		{
			get {return _WriteProtectionLength;}
			set {_WriteProtectionLength = value;}
		}
	
		[System.ComponentModel.Category("Segment")]
		public ushort Number 
		{
			get {return _SegmentNumber;}
			set {_SegmentNumber = value;}
		}

		[System.ComponentModel.Category("Segment")]
		public uint WriteProtectionAddress 
		{
			get {return _WriteProtectionAddress;}
			set {_WriteProtectionAddress = value;}
		}

		[System.ComponentModel.Category("Segment")]
		public byte[] SearchString 
		{
			get {return _SearchString;}
			set
			{
				// Longer search strings are cut to their first seven bytes, and an empty one is
				// stored as null.
				if (value.Length > 7)
				{
					_SearchString = new byte[7];
					for (int i = 0; i < 7; i++)
					{
						_SearchString[i] = value[i];
					}
				}
				else if (value.Length == 0)
					_SearchString = null;
				else
					_SearchString = value;
			}
		}

		[System.ComponentModel.Category("Segment")]
		public byte[] RawBinaryData 
		{
			get {return _DataRaw;}
		}

		/// <summary>
		/// size fixes the raw buffer capacity for the life of the segment, and Reset keeps that
		/// size.
		/// </summary>
		public MediaSegment(ushort size)
		{
			_DataWriteIndex = 0;
			_SearchString = null;
			_Data = null;
			_DataRaw = new byte[size];
		}

		/// <summary>
		/// Appends after the previous chunk. A chunk that would pass the buffer end makes CopyTo
		/// throw before the write index moves.
		/// </summary>
		internal void AttachData(byte[] data)
		{
			data.CopyTo(_DataRaw, _DataWriteIndex);
			_DataWriteIndex += data.Length;
		}

		/// <summary>
		/// Replaces the buffer with a zeroed one of the same length and restarts writing at offset
		/// 0.
		/// </summary>
		internal virtual void Reset()
		{
			_DataWriteIndex = 0;
			int length = _DataRaw.Length;
			_DataRaw = new byte[length];
			
		}
	}
}

/*
 * Segment view that decodes a password duration and a password timestamp from fixed offsets in the
 * segment data.
 */
namespace Symelor.Garlenor.SmartCom.Data
{
	using System;

	/// <summary>
	/// Summary description for MediaSegmentMobileUnicateNumbers.
	/// </summary>
	public class MediaSegmentMobileUnicateNumbers : MediaSegment
	{
		private const int MediaPasswordStart = 23;
		private const int MediaPasswordDurationStart = 27;
		private const int TimeStampPasswordStart = 28;
		private const int FirstAccessStart = 32;


		[System.ComponentModel.Category("Data")]
		public string MediaPassword 
		{
			get
			{
				return "not implemented!";
			}
		}

		[System.ComponentModel.Category("Data")]
		public byte MediaPasswordDuration 
		{
			get
			{
				// Duration is the low six bits of byte 27, so 0 to 63.
				return (byte)(_Data[MediaPasswordDurationStart] & 0x3F);
			}
		}
		
		[System.ComponentModel.Category("Data")]
		public System.DateTime MediaPasswordTimestamp 
		{
			get
			{
				// Bit 3 of byte 30 marks a stored timestamp; without it DateTime.MinValue is
				// returned.
				if ((_Data[30] & 0x08) > 0)
				{
					int minute = _Data[MediaPasswordDurationStart] & 0x3F;
					// Hour joins the top two bits of byte 27 with the low three bits of byte 28 as
					// its upper bits.
					int hour = ((_Data[MediaPasswordDurationStart] & 0xCF) >> 6) | ((_Data[TimeStampPasswordStart] & 0x07) << 2);
					// Day is the top five bits of byte 28.
					int day = (_Data[TimeStampPasswordStart]&0xF8) >> 3 ;
					int month = _Data[29]&0x0F;
					// The year counts from 2000 in 7 bits: bits 0-3 in byte 29, bits 4-6 in byte 30.
					int year = 2000 + (((_Data[29]&0xF0) >> 4) | ((_Data[30]&0x07) << 4));
					return new System.DateTime(year,month,day,hour,minute,0);
				}
				return DateTime.MinValue;
			}
		}

		public MediaSegmentMobileUnicateNumbers(ushort size) : base(size)
		{
		}

		internal override void Reset()
		{
			base.Reset ();
		}
	}
}

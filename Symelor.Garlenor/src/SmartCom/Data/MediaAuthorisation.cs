/*
 * Holds the inputs for one media authorisation and encodes them into a 13-byte block. BinaryValue
 * writes the actuator UID, a marker byte and packed start and end times. It then adds a nibble
 * checksum and XORs the block with a key byte taken from the media UID and with the three VK
 * bytes. Last, it places a VK checksum nibble. Times come from the current clock plus the offset
 * and duration, converted to UTC.
 */
namespace Symelor.Garlenor.SmartCom.Data
{
	using System;
	using Symelor.Garlenor.Kabafile.Domain;
	using Symelor.Garlenor.SmartCom.Control;

	#region MediaAuthorization
	// This type is used to mapp the C-Structure THT_MEDIA_AUTH
	[Serializable]
	public class MediaAuthorisation
	{
		private int				_Position = 0;
		private Uid				_ActuatorUID;
		private Uid				_MediaUID;
		private TimeSpan		_StartOffset;
		private TimeSpan		_Duration;
		private byte[]			_VK;
		private bool			_TestMode;

		public int Position
		{
			get { return _Position; }
			set { _Position = value; }
		}

		public Uid ActuatorUID
		{
			get { return _ActuatorUID; }
			set { _ActuatorUID = value; }
		}

		public Uid MediaUID
		{
			get { return _MediaUID; }
			set { _MediaUID = value; }
		}

		public TimeSpan StartOffset
		{
			get { return _StartOffset; }
			set { _StartOffset = value; }
		}

		public int StartOffsetMinutes
		{
			// Convert.ToInt32 rounds to the nearest whole minute, ties to even, so 90 seconds
			// reads back as 2.
			get { return Convert.ToInt32(_StartOffset.TotalMinutes); }
			// Only whole minutes can be set, so any seconds are lost.
			set { _StartOffset = new TimeSpan(0, 0, value,0,0); }
		}

		public TimeSpan Duration
		{
			get	{ return _Duration; }
			set	{ _Duration = value; }
		}

		public int DurationMinutes
		{
			get { return Convert.ToInt32(_Duration.TotalMinutes); }
			set { _Duration = new TimeSpan(0, 0, value, 0, 0); }
		}

		/// <summary>
		/// VK is kept as three bytes, so only 24 bits of the value fit.
		/// </summary>
		public uint VK
		{
			get
			{
				int index=0;
				return SystemLib.ArrayToThreeBytes(_VK, ref index);
			}
			set
			{
				_VK = new byte[3];
				int index=0;
				SystemLib.ThreeBytesToArray(_VK, ref index, value);
			}
		}

		/// <summary>
		/// Builds one byte from two bits of each UID byte: bits 0-1 from byte 0, 2-3 from byte 2,
		/// 4-5 from byte 1 and 6-7 from byte 3.
		/// </summary>
		private byte[] KeyA
		{
			get
			{
				byte[] result = new byte[1];
				byte[] tmpArray = new byte[4];
				int index=0;
				SystemLib.UIntToArray(tmpArray, ref index, _MediaUID.PrimeValue);
				result[0] = (byte)((tmpArray[0] & 0x03) | (tmpArray[2] & 0x0C) | (tmpArray[1] & 0x30) | (tmpArray[3] & 0xC0));
				return result;
			}
		}

		public bool TestMode
		{
			set { _TestMode = value; }
		}

		/// <summary>
		/// Byte layout: 0-3 actuator UID, 4 marker (high nibble later VK checksum), 5-8 start, 9-12
		/// end (high nibble of 12 the block checksum). The block checksum is taken before both XOR
		/// passes, and the VK checksum is set after them.
		/// </summary>
		internal byte[] BinaryValue
		{
			get
			{
				int index=0;
				byte[] tmpArray = new byte[13];
				DateTime start = new DateTime();
				DateTime end = new DateTime();

				// Test mode replaces the VK and both UIDs in the fields themselves, so later reads
				// see those values too.
				if (_TestMode)
				{
					start = new DateTime(2002, 2, 20, 8, 0, 0);
					end = new DateTime(2002, 2, 20, 16, 0, 0);

					_VK = new byte[] { 0xA6, 0x81, 0xD2 }; 
					_ActuatorUID = new Uid("06172839");
					_MediaUID = new Uid("5788e209");
				}
				else
				{
					// valid from now
					start = DateTime.Now+_StartOffset;
					start = TimeZone.CurrentTimeZone.ToUniversalTime(start);

					// valid to 'valid from'+authorization time
					end = DateTime.Now + _StartOffset + _Duration;
					end = TimeZone.CurrentTimeZone.ToUniversalTime(end);

					SystemLog.WriteStatic(0, "MediaAuthorisation", "Valid (UTC): "+start.ToString()+" - "+end.ToString());
				}

				// build the key...
				SystemLib.UIntToArray(tmpArray, ref index, _ActuatorUID.PrimeValue);
				tmpArray[4] = 1;
				SetTime(tmpArray, 5, start);
				SetTime(tmpArray, 9, end);
				SetACC_CK(tmpArray);
				MemXOR(tmpArray, KeyA, 13);
				MemXOR(tmpArray, _VK, 9);
				SetVK_CK(tmpArray);

				return tmpArray;
			}
		}

		public MediaAuthorisation()
		{
			VK = 0;
			_ActuatorUID = new Uid();
			_MediaUID = new Uid();
			_TestMode = false;
		}

		/// <summary>
		/// Packs 6 bits of minute, 5 of hour, 5 of day, 4 of month and 7 of year-2000 into four
		/// bytes. For 2002-02-20 08:00 this gives 0x00, 0xA2, 0x22, 0x00.
		/// </summary>
		private void SetTime(byte[] array, int index, DateTime time)
		{
			array[index] = (byte)(time.Minute | ((time.Hour & 0x03) << 6));
			array[index+1] = (byte)(((time.Hour & 0x1C) >> 2) | time.Day << 3);
			array[index+2] = (byte)(time.Month | ((time.Year - 2000) & 0x000F) << 4);
			array[index+3] = (byte)(((time.Year - 2000) & 0x0070) >> 3);
		}

		/// <summary>
		/// XORs all 26 nibbles of the block and stores the result in the high nibble of byte 12,
		/// keeping its low nibble.
		/// </summary>
		private void SetACC_CK(byte[] array)
		{
			if (array.Length < 13) return;

			int ret = 0;
			for (int i=0; i<13; i++)
			{
				ret = ret ^ ((array[i] & 0x0f)) ^ ((array[i] >> 4) & 0x0f);
			}

			array[12] = (byte)((array[12] & 0x0f) | ((ret << 4) & 0xf0));
		}

		/// <summary>
		/// XORs the six nibbles of the three VK bytes and writes them into the high nibble of byte
		/// 4.
		/// </summary>
		private void SetVK_CK(byte[] array)
		{
			if (array.Length < 13) return;

			int ret = 0;
			for (int i=0; i<3; i++)
			{
				ret = ret ^ ((this._VK[i] & 0x0f)) ^ ((this._VK[i] >> 4) & 0x0f);
			}

			ret = (byte)((ret << 4) & 0xf0);

			array[4] = (byte)((array[4] & 0x0f) | ret);
		}

		/// <summary>
		/// The key repeats by index modulo its length: the one-byte KeyA hits every byte, and the
		/// three VK bytes cycle over the first nine.
		/// </summary>
		private void MemXOR(byte[] array, byte[] key, int len)
		{
			for (int i=0; i < len; i++)
			{
				array[i] = (byte)(array[i] ^ key[i % key.Length]);
			}
		}
	}
	#endregion

}

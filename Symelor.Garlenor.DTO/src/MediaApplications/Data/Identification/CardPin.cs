using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;


namespace Symelor.Garlenor.DTO.MediaApplications.Data.Identification
{
    /// <summary>
    /// Class Implements a CardPin
    /// </summary>
    [Serializable]
    public class CardPin
    {
        // Nr of Bytes used for the Pin
        public static readonly Int32 PinByteCount = 7;

        // Contains complete PinSettings
        byte _CompletePinSettings;

        // Contents of the Pin
        byte[] _Pin;

        // CRC of the Pin Settings
        byte[] _PinCrc;


        /// <summary>
        /// Default ctor
        /// </summary>
        internal CardPin()
        {
            _CompletePinSettings = 0;
            _Pin = new byte[PinByteCount];
            _PinCrc = new byte[2];

        }

		/// <summary>
		/// GET/SET: Boolean Value whether the pin is an md5 value
		/// true: pin is an md5 value (7 bytes!)
		/// false: pin is a simple text
		/// </summary>
		public Boolean CryptedPin
		{
			get
			{
				return ((_CompletePinSettings & 128) == 128);
			}
			set
			{
				if (value == true)
				{
					_CompletePinSettings |= 128;
				}
				else
				{
					_CompletePinSettings = (byte)(_CompletePinSettings & ~(128));
				}
			}
		}

		/// <summary>
		/// GET/SET: Length of the Pin
		/// </summary>
		public int PinLength
		{
			get
			{
				// The low nibble holds the length, so 0..15 is the full range; the high nibble
				// carries flags such as CryptedPin (bit 7).
				return _CompletePinSettings & 15;
			}
			set
			{
				// Keeps the upper four flag bits and masks the value to four bits, so 17 is stored
				// as 1.
				_CompletePinSettings = (byte)((_CompletePinSettings & 240) | (value & 15));
			}
		}



		/// <summary>
		/// Sets the complete PIN settings
		/// </summary>
		/// <param name="byteValue">PIN settings. length, crypted, etc</param>
		internal void SetPinSettings(byte byteValue)
		{
			_CompletePinSettings = byteValue;
		}


		/// <summary>
		/// Sets the PIN. PIN is either in crypted (encrypted) form or as plain text
		/// </summary>
		/// <param name="pin">Complete PIN. </param>
		internal void SetPin(byte[] pin)
		{
			_Pin = pin;
		}


		/// <summary>
		/// serializes pin object into byte array according to card data sequence
		/// </summary>
		/// <returns></returns>
		internal byte[] Serialize()
		{
			// Layout is settings byte at 0, seven PIN bytes at 1..7 and the two CRC bytes at 8..9,
			// ten bytes in all.
			byte[] completePin = new byte[8+2];
			byte[] extractedPin = new byte[PinByteCount];

			completePin[0] = _CompletePinSettings;
			// Copies the whole _Pin array, so a PIN set through SetPin must be exactly
			// PinByteCount bytes long or the copy overruns into the CRC area or throws.
			Array.Copy(_Pin, 0, completePin, 1, _Pin.Length);
			
			Array.Copy(completePin, 1, extractedPin, 0, extractedPin.Length);

			// The CRC covers only the seven PIN bytes, not the settings byte, and is recomputed on
			// every call, which also refreshes _PinCrc.
			_PinCrc = Crc.CalculateChecksum(new List<byte>(extractedPin), 0xffff).ToArray();

			Array.Copy(_PinCrc, 0, completePin, 8, _PinCrc.Length);

			return completePin;
		}



		/// <summary>
		/// Deserializes a byte array into self
		/// </summary>
		/// <param name="byteArray">Byte array as specified in sequence diagram</param>
		internal static DeserializeInfo TryDeserialize(byte[] byteArray, out CardPin cardPin)
		{
			cardPin = new CardPin();
			byte[] rawData;
			byte[] crcBytes = new byte[2];
			byte[] extractedPin = new byte[PinByteCount];

			rawData = null;
			// Only an exact ten byte block is accepted: 1 settings byte + 7 PIN bytes + 2 CRC
			// bytes.
			if ((byteArray == null) || (byteArray.Length != (1 + PinByteCount + 2)))
			{
				return DeserializeInfo.InvalidDataStructure;
			}
			rawData = new byte[byteArray.Length - crcBytes.Length];
			Array.Copy(byteArray, rawData, rawData.Length);
			// The stored CRC is split off here and compared with the CRC of the PIN bytes below.
			Array.Copy(byteArray, rawData.Length, crcBytes, 0, crcBytes.Length);
			cardPin.SetPinSettings(byteArray[0]);
			//Assign Pin
			Array.Copy(byteArray, 1, extractedPin, 0, extractedPin.Length);
			byte[] calculatedCrc = Crc.CalculateChecksum(new List<byte>(extractedPin), 0xffff).ToArray();
			if ((calculatedCrc.Length != crcBytes.Length) || (calculatedCrc[0] != crcBytes[0]) || (calculatedCrc[1] != crcBytes[1]))
			{
				return DeserializeInfo.InvalidDataStructure;
			}
			cardPin.SetPin(extractedPin);

			return DeserializeInfo.OK;
		}
    }
}

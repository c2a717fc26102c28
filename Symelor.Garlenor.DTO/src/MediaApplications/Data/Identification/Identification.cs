using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Identification
{
	/// <summary>
	/// Implements the byte sequence as specified in the SAV document
	/// </summary>
	[Serializable]
	public class Identification
	{

		// File Specific Members
		private Infofield _Infofield;
		private byte[] _CardId;
		private CardPin _CardPin;
		private byte[] _CustomerId;
		private byte[] _AdditionalUID;
		private Int32 _UsedKeyIndex;
		private List<byte> _Stamp;


		#region Public properties

		/// <summary>
		/// GET/PUT: Infofield
		/// </summary>
		[Browsable(false)]
		public Infofield Infofield
		{
			get { return _Infofield; }
			set { _Infofield = value; }
		}

		/// <summary>
		/// Get/Set as whole CardPin Object
		/// </summary>
		[Browsable(false)]
		public CardPin CardPin
		{
			get { return _CardPin; }
			set { _CardPin = value; }
		}


		/// <summary>
		/// GET/SET: Card ID15 as CID (derived class from UID).
		/// ID25: Realy complete CardID, consisting of Middle UID and CardID
		/// </summary>
		[Browsable(false)]
		public CID CardId
		{
			get
			{
				try
				{
                    // for UI use only => no need for sophisticated calculation
                    if (_CardId != null)
                        return new CID(_CardId, true, false) { UsedKeyIndex = (ApplyingKeyType)(byte)UsedKeyIndex, Stamp = Stamp, Encoding = CidEncoding.Hex };
					else
						return null;
				}
				catch
				{
					return null;
				}
			}
			set
			{
				if (value != null)
				{
					// 10 == max Byte number
					_CardId = value.GetFixedSizeValue(10);

					int i = 0;
					for (; i < _CardId.Length; i++)
					{
						if (_CardId[i] > 0)
						{
							break;
						}
					}

					// CIDLength counts from the first non-zero byte, e.g. 00 00 00 00 00 00 12 34
					// 56 78 gives 4. An all-zero or very short ID falls outside 4..10 and
					// Infofield stores 4 instead.
					_Infofield.CIDLength = 10 - i;
				}
				else
				{
					_CardId = null;
				}
			}
		}


		/// <summary>
		/// GET/PUT: Card ID as Decimal String
		/// </summary>
		[Description("Card ID as DECIMAL string")]
		public string CardIdAsString
		{
			get
			{
				if (this.CardId != null)
				{
					return CardId.ValueAsDecimalString; // take decimal !!!
				}
				else
					return null;
			}
			set
			{
				try
				{
					CardId = new Symelor.Garlenor.DTO.CID(value); // set uses decimal !!!
					// This sets Encoding on a temporary CID returned by the getter, so it has no
					// lasting effect; parse errors are swallowed and leave the previous ID.
					CardId.Encoding = CidEncoding.Hex;
				}
				catch{}
			}
		}


		/// <summary>
		/// GET/PUT: Card ID as Hexadecimal String
		/// </summary>
		[Description("Card ID as HEXADECIMAL string")]
		public string CardIdAsHexString
		{
			get
			{
				if (this.CardId != null)
				{
					return CardId.ValueAsString; // take hex !!!
				}
				else
					return null;
			}
			set
			{
				try
				{
					byte[] bytes = value.ToHexByteArray();
					CardId = new Symelor.Garlenor.DTO.CID(bytes, true); // set uses hex !!!
					CardId.Encoding = CidEncoding.Hex;
				}
				catch{}
			}
		}


		/// <summary>
		/// GET/PUT: Customer ID
		/// </summary>
		public byte[] CustomerId
		{
			get { return _CustomerId ?? new byte[0]; }
			set
			{
				_CustomerId = value; 
				// Assigning null clears the CustomerIdValid flag, and any non-null array sets it,
				// whatever its length.
				_Infofield.CustomerIdValid = _CustomerId != null;
			} 
		}


		/// <summary>
		/// GET/PUT: Additional UID
		/// </summary>
		public byte[] AdditionalUID
		{
			get { return _AdditionalUID ?? new byte[0]; }
			set
			{
				_AdditionalUID = value;
				_Infofield.AdditionalUIDValid = _AdditionalUID != null;
			} 
		}


        /// <summary>
        /// GET/PUT: Boolean Value whether field has overall CRC
        /// </summary>
        public bool AppendOverallCRC
        {
            get { return _Infofield.CRCPresent; }
            set { _Infofield.CRCPresent = value; }
        }


		/// <summary>
		/// Get/Set UsedKeyIndex needed for Crypto operations
		/// </summary>
		public Int32 UsedKeyIndex
		{
			get { return _UsedKeyIndex; }
			set { _UsedKeyIndex = value;
				if (this.CardId != null) { CardId.UsedKeyIndex = (ApplyingKeyType)(byte)value; }
			}
		}


		/// <summary>
		/// Get/Set Stamp needed for Crypto operations
		/// </summary>
		public List<byte> Stamp
		{
			get { return _Stamp; }
			set { _Stamp = value; 
				if (this.CardId != null)
					CardId.Stamp = value; }
		}


		#endregion


		#region Public methods

		/// <summary>
		/// Ctor
		/// </summary>
		public Identification()
		{
			_Infofield = new Infofield();
			_CardPin = new CardPin();
		}

		/// <summary>
		/// Serializes Identification Object to a byte Array
		/// </summary>
		/// <returns>byte array as defined in spec.</returns>
		public byte[] Serialize() 
		{
			return Serialize(0);
		}

		/// <summary>
		/// Serializes Identification Object to a byte Array
		/// </summary>
		/// <param name="length">Length of resulting byte array. If length is too short for the data still the necessary byte array will be returned. 
		/// Length argument is ignored in such case.</param>
		/// <returns>byte array as defined in spec.</returns>
		public byte[] Serialize(int length) 
		{
			byte[] idBytes;
			byte[] infoFieldBytes;
			byte[] pinBytes;
			int customerBytes;
			int additionalUIDBytes;

			infoFieldBytes = _Infofield.Serialize();
			// The PIN block always takes ten bytes so later fields keep fixed offsets; without a
			// valid PIN it is all zeros.
			pinBytes = _Infofield.PinValid ? _CardPin.Serialize() : new byte[1 + CardPin.PinByteCount + 2];
			customerBytes = _CustomerId != null ? _CustomerId.Length : 0;
			additionalUIDBytes = _AdditionalUID != null ? _AdditionalUID.Length : 0;

			// A missing card ID still reserves 10 bytes, so the layout is always 1 + 10 + 10 bytes
			// before the optional fields.
			int totalLength = infoFieldBytes.Length + (_CardId != null ? _CardId.Length : 10) + pinBytes.Length;
			if (_CustomerId != null)
				totalLength += customerBytes;
			if (_AdditionalUID != null)
				totalLength += additionalUIDBytes;
			int dataLength = totalLength;
			// A requested length only pads with trailing zeros; it never truncates.
			if (length > totalLength)
				totalLength = length;

			idBytes = new byte[totalLength];

			Array.Copy(infoFieldBytes, idBytes, infoFieldBytes.Length);

			// Written to each byte array the size of 10 Bytes to ensure writting enough Data
            int cardIDoffset = 11;
			if (_CardId != null)
			{
				Array.Copy(_CardId, 0, idBytes, infoFieldBytes.Length, _CardId.Length);
				cardIDoffset = infoFieldBytes.Length + _CardId.Length;
			}


			Array.Copy(pinBytes, 0, idBytes, cardIDoffset, pinBytes.Length);
			cardIDoffset += pinBytes.Length;

            if (_CustomerId != null)
            {
                Array.Copy(_CustomerId, 0, idBytes, cardIDoffset, customerBytes);
                cardIDoffset += customerBytes;
            }

            if (_AdditionalUID != null)
            {
                Array.Copy(_AdditionalUID, 0, idBytes, cardIDoffset, additionalUIDBytes);
            }

            if (AppendOverallCRC)
            {
                // The CRC is computed over the data fields only and placed right after them, ahead
                // of any padding, so the result is two bytes longer than totalLength.
                byte[] crcBytes = Crc.AppendChecksum(new List<byte>(idBytes.Take(dataLength)), 0xFFFF).ToArray();
                idBytes = new byte[idBytes.Length + 2];
                Array.Copy(crcBytes, idBytes, crcBytes.Length);
            }

			return idBytes;
		}


		/// <summary>
		/// deserializes into an identification object from a byte array
		/// </summary>
		/// <param name="byteArray">Byte array according to specification</param>
		/// <returns>Returns null if the deserialization process was unsuccessful.</returns>
		public static Identification Deserialize(byte[] byteArray)
		{
			Identification result;
			if (TryDeserialize(byteArray, out result) == DeserializeInfo.OK)
			{
				return result;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// deserializes into an identification object from a byte array
		/// </summary>
		/// <param name="byteArray">Byte array according to specification</param>
		/// <returns>Returns ok if the deserialization was successful.</returns>
		public static DeserializeInfo TryDeserialize(byte[] byteArray, out Identification identificationFile)
		{
			identificationFile = null;
			// Minimum size: 1 info byte + 10 card ID bytes + 10 PIN bytes = 21. Optional fields
			// start at offset 21.
			int offset = 1 + 10 + 10; // Length of card ID field (10) + Pin Field (1+7+2) + InfoFieldByte(1)

			if ((byteArray == null) || (byteArray.Length < offset))
			{
				return DeserializeInfo.InvalidDataStructure;
			}

			identificationFile = new Identification();
			DeserializeInfo returnValue;


			// Parse Infofield
			returnValue = Data.Identification.Infofield.TryDeserialize(byteArray[0], out identificationFile._Infofield);
			if (returnValue != DeserializeInfo.OK)
			{
				return returnValue;
			}

			#region Parse CardId

			identificationFile._CardId = new byte[10];
            int startIndex = identificationFile._CardId.Length - identificationFile._Infofield.CIDLength;
			// watch array out of bounds. i.e. invalid CID length set in infofield
			if (startIndex >= 0 && startIndex < 11)
				Array.Copy(byteArray, startIndex + 1, identificationFile._CardId, startIndex, identificationFile._Infofield.CIDLength);	// + 1 to leave out infofield byte

			#endregion

			// Parse PIN And append serialization into lower layer
			byte[] pinBytes = new byte[1 + 7 + 2];
			// The PIN block always starts at byte 11, whatever CIDLength says.
			Array.Copy(byteArray, 11, pinBytes, 0, pinBytes.Length);
			returnValue = CardPin.TryDeserialize(pinBytes, out identificationFile._CardPin);
			// A PIN block not flagged valid is written as zeros, so only a valid PIN's CRC counts.
			if (!identificationFile._Infofield.PinValid)
				returnValue = DeserializeInfo.OK;
			if (returnValue != DeserializeInfo.OK)
			{
				return returnValue;
			}

			// Bugfix #120 - valid CardId length but CardId consits only of 0x00 -> no valid CardId -> treat like NULL on POS side
			if (identificationFile.CardId != null)
			{
				// An all-zero card ID counts as no card ID, so the property is set to null.
				if ((identificationFile.CardId.Value == null) || (identificationFile.CardId.Value.Length == 0) ||
					identificationFile.CardId.Value.ConsistsOfZeros(identificationFile.CardId.Value.Length))
				{
					identificationFile.CardId = null;
				}
			}



			if (identificationFile._Infofield.CustomerIdValid)
			{
				// A flagged customer ID that the array is too short to hold is skipped without
				// error, and offset stays unchanged.
				if (byteArray.Length >= offset + 4)
				{
					identificationFile._CustomerId = new byte[4];
					Array.Copy(byteArray, offset, identificationFile._CustomerId, 0, identificationFile._CustomerId.Length);
					offset += 4;
				}
			}


			if (identificationFile._Infofield.AdditionalUIDValid)
			{
				if (byteArray.Length >= offset + 10)
				{
					identificationFile._AdditionalUID = new byte[10];
					Array.Copy(byteArray, offset, identificationFile._AdditionalUID, 0, identificationFile._AdditionalUID.Length);
					offset += identificationFile._AdditionalUID.Length;
				}
            }

            if (identificationFile._Infofield.CRCPresent)
            {
                // The two CRC bytes must follow the parsed fields.
                if (byteArray.Length < offset + 2)
                {
                    return DeserializeInfo.InvalidDataStructure;
                }
                else
                {
                    identificationFile.AppendOverallCRC = true;

                    byte[] crc = new byte[2]; byte[] rawData = new byte[offset];
                    Array.Copy(byteArray, offset, crc, 0, crc.Length);
                    Array.Copy(byteArray, 0, rawData, 0, offset);
                    // The CRC is checked over every byte before offset, that is the info byte,
                    // card ID, PIN and any optional fields parsed above.
                    if (!Crc.VerifyChecksum(new List<byte>(rawData), new List<byte>(crc), 0xffff))
                    {
                        return DeserializeInfo.WrongCrc;
                    }
                }
            }
						
			return returnValue;
		}


		#endregion
	}
}

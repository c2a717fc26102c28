using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Identification
{
	/// <summary>
	/// IdentificationField.
	/// </summary>
	[Serializable]
	public class Infofield
	{
		// Member variables
		private byte completeInfofield;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="infofield">infofield</param>
		internal Infofield(byte infofield)
		{
			completeInfofield = infofield;
		}

		/// <summary>
		/// Empty ctor
		/// </summary>
		public Infofield()
		{
		}


		/// <summary>
		/// Panel Access code
		/// </summary>
		public bool PinValid
		{
			// Bit 7 is PinValid, 6 CustomerIdValid, 5 AdditionalUIDValid and 4 CRCPresent; the low
			// nibble is CIDLength.
			get { return ((completeInfofield & 128) == 128); }
			set 
			{ 
				if (value == true)
				{ 
					completeInfofield |= 128; 
				}
				else
				{ 
					completeInfofield = (byte)(completeInfofield & ~(128));
				}
			}
		}

		/// <summary>
		/// Customer ID available
		/// </summary>
		public bool CustomerIdValid
		{
			get { return ((completeInfofield & 64) == 64); }
			set 
			{ 
				if (value) 
				{ 
					completeInfofield |= 64; 
				}
				else
				{
					completeInfofield = (byte)(completeInfofield & ~(64));
				}
			}
		}

		/// <summary>
		/// Additional UID available
		/// </summary>
        public bool AdditionalUIDValid
        {
            get { return ((completeInfofield & 32) == 32); }
            set
            {
                if (value)
                {
                    completeInfofield |= 32;
                }
                else
                {
                    completeInfofield = (byte)(completeInfofield & ~(32));
                }
            }
        }


        /// <summary>
        /// CRC available
        /// </summary>
        public bool CRCPresent
        {
            get { return ((completeInfofield & 16) == 16); }
            set
            {
                if (value)
                {
                    completeInfofield |= 16;
                }
                else
                {
                    completeInfofield = (byte)(completeInfofield & ~(16));
                }
            }
        }



        /// <summary>
		/// Byte length of Card ID field
		/// </summary>
		public int CIDLength
		{
			get { return completeInfofield & 15; }
			set {
				// Only 4..10 is stored as given; any other value, including 0, is replaced by 4
				// while the flag bits are kept.
				if (value > 3 && value < 11)
				{
					completeInfofield &= 240;
					completeInfofield |= (byte)((value & 15));
				}
				else
				{
					completeInfofield &= 240;
					completeInfofield |= 4;
				}
			}
		}



		/// <summary>
		/// serializes Class to byte array
		/// </summary>
		/// <returns>byte array ready to save, send or anything else.</returns>
		internal byte[] Serialize()
		{
			byte[] result = new byte[1];
			result[0] = completeInfofield;
			return result;
		}

		/// <summary>
		/// converts a byte array into a the object
		/// </summary>
		/// <returns>ok if successful</returns>
		internal static DeserializeInfo TryDeserialize(byte byteValue, out Infofield infofield)
		{
			// Any byte is accepted, so a CIDLength of 0..3 or 11..15 can arrive here and is
			// handled by the caller's bounds check.
			infofield = new Infofield(byteValue);
			
			// Plausibility is not checked anymore as this is done the c++ part of the caller!!!!
			return DeserializeInfo.OK;
		}
	}
}

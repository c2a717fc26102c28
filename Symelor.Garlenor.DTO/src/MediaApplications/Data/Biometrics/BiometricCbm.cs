/*
 * Packs a pair of 173-byte biometric templates, two one-byte matching thresholds, a version byte
 * and two 2-byte template CRCs into one of three byte layouts chosen by MediaTechnology, and
 * unpacks them again. Serialize writes the layout for BiometricCBM, BiometricCBMPrime or
 * BiometricCBMPrimeJava, and returns an empty array for any other technology. TryDeserialize reads
 * the same three layouts into a new instance and reports InvalidDataStructureType for the rest.
 * The fixed-size template and CRC arrays are shared state: deserialization copies into the arrays
 * the getters return, so those arrays must keep their sizes, which the setters enforce.
 */
using System;

using Symelor.Garlenor.Common.Enumerations;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics
{
	/// <summary>
	/// C#-Implementation of BiometricCBM struct
	/// </summary>
	[Serializable]
	public class BiometricCbm: Biometric
	{
		/// <summary>
		/// number of Template bytes
		/// </summary>
		public const int TemplateSize = 173;

		/// <summary>
		/// size of one CBM-Prime data block
		/// </summary>
		public const int PrimeCbmDataBlockSize = 32;

		/// <summary>
		/// length of prime Crc16 for one template
		/// </summary>
		public const int Crc16Length = 2;

		/// <summary>
		/// length of prime Crc8 for each template
		/// </summary>
		public const int Crc8Length = 1;

		/// <summary>
		/// length of the threshold values
		/// </summary>
		public const int ThresholdOffset = 2;

		/// <summary>
		/// Size of internal CbmData array 
		/// </summary>
		public const int CbmDataSize = 2*TemplateSize + ThresholdOffset + 2*Crc16Length;
		
		/// <summary>
		/// Data for Demo CBM templates for use in a PRIME CBM environment. 
		/// </summary>
		public static byte[] DemoBiometricCbmDataForPrime = new byte [] 
			{ 0x03, 0x01, 0x00, 0x00, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0x0B, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0x26, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0x26, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0x26, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0x26, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 
			  0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF1, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x2A, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x94, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x94, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x94, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x94, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 
			  0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0xF2, 0x00, 0x00, 0x00, 0x00, 0x29 };

		// ------------------------------------------------------------
		private const int VersionByteCounter = 2;


		/// <summary>
		/// These arrays are allocated at their final sizes so TryDeserialize can copy straight into
		/// the arrays the getters return. The setters replace these references with the caller's
		/// array rather than copying it.
		/// </summary>
		private byte[] _Template1 = new byte[TemplateSize];
		private byte[] _Template1Crc = new byte[Crc16Length];
		private byte[] _Template2 = new byte[TemplateSize];
		private byte[] _Template2Crc = new byte[Crc16Length];

		// ------------------------------------------------------------

		/// <summary>
		/// CBM version
		/// </summary>
		public byte Version { get; set; }	
	
		/// <summary>
		/// matching threshold 1
		/// </summary>
		private byte _MatchingThreshold1;

		/// <summary>
		/// matching threshold 2
		/// </summary>
		private byte _MatchingThreshold2;

		// ---------------------------------------------------------------
		/// <summary>
		///  matching threshold 1
		/// </summary>
		public byte MatchingThreshold1
		{
			get 
			{
				return _MatchingThreshold1;
			}
			
			set
			{
				_MatchingThreshold1 = value;
			}
		}

		/// <summary>
		/// matching threshold 2
		/// </summary>
		public byte MatchingThreshold2
		{
			get 
			{
				return _MatchingThreshold2;
			}
			
			set
			{
				_MatchingThreshold2 = value;
			}
		}

		/// <summary>
		/// template 1
		/// </summary>
		public byte[] Template1
		{
			get 
			{
				return _Template1;
			}
			
			set
			{
				// Null and wrong-length arrays both throw ArgumentOutOfRangeException. A 172-byte
				// array is rejected, while a 173-byte one is stored by reference, so later changes
				// made by the caller show through.
				if ((value != null) && (value.Length == TemplateSize))
				{
					_Template1 = value;
				}
				else
				{
					throw new System.ArgumentOutOfRangeException("value", 
						string.Format("Template size must be equal {0} Bytes", TemplateSize));
				}
			}
		}

		/// <summary>
		/// template 2
		/// </summary>
		public byte[] Template2
		{
			get 
			{
				return _Template2;
			}
			
			set
			{
				// Same rule as Template1: exactly TemplateSize bytes, stored by reference.
				if ((value != null) && (value.Length == TemplateSize))
				{
					_Template2 = value;
				}
				else
				{
					throw new System.ArgumentOutOfRangeException("value", 
						string.Format("Template size must be equal {0} Bytes", TemplateSize));
				}
			}
		}
		
		/// <summary>
		/// Crc for template1
		/// </summary>
		public byte[] Template1Crc
		{
			get 
			{
				return _Template1Crc;
			}
			
			set
			{
				// Exactly two bytes are accepted, matching the two bytes each layout reserves per
				// CRC; anything else, null included, throws ArgumentOutOfRangeException.
				if ((value != null) && (value.Length == Crc16Length))
				{
					_Template1Crc = value;
				}
				else
				{
					throw new System.ArgumentOutOfRangeException("value", 
						string.Format("CRC size must be equal {0} Bytes", Crc16Length));
				}
			}
		}
		
		/// <summary>
		/// Crc for template2
		/// </summary>
		public byte[] Template2Crc
		{
			get 
			{
				return _Template2Crc;
			}

			set
			{
				if ((value != null) && (value.Length == Crc16Length))
				{
					_Template2Crc = value;
				}
				else
				{
					throw new System.ArgumentOutOfRangeException("value", 
						string.Format("CRC size must be equal {0} Bytes", Crc16Length));
				}
			}
		}
		// ---------------------------------------------------------------


		/// <summary>
		/// Creates a new instance of {@link BiometricCbm}
		/// </summary>
		public BiometricCbm()
			: base()
		{

		}

		// ---------------------------------------------------------------

		/// <summary>
		/// Overwrite this method for serializing the data into byte array
		/// </summary>
		public override byte[] Serialize(MediaTechnology mediaTechnology)
		{
			// Starting with an empty array means that any technology without a layout, including
			// enum values not named in the switch, yields a zero-length result rather than null.
			int byteCount = 0;
			byte[] result = new byte[byteCount];
			switch (mediaTechnology)
			{
				case MediaTechnology.Empty:		//default
				case MediaTechnology.Picopass:
				case MediaTechnology.LegicAdvant:
				case MediaTechnology.MifareDesFire:
				case MediaTechnology.MifareClassic:
				case MediaTechnology.Biometric:
				case MediaTechnology.ProximityCard:
				case MediaTechnology.Obsolete4:
				case MediaTechnology.Obsolete5:
				case MediaTechnology.Obsolete6:
				case MediaTechnology.Testing:	
					//do nothing
					break;
				case MediaTechnology.BiometricCBM:
				//Begin Flag
				byteCount = 384;
				result = new byte [byteCount];
				result[0] = Version; result[1] = 0x04;
				result[2] = this.MatchingThreshold1;
				result[3] = this.MatchingThreshold2;

				System.Array.Copy(Template1, 0, result, 4, Template1.Length);
				System.Array.Copy(Template1Crc, 0, result, 4 + Template1.Length, BiometricCbm.Crc16Length);

				System.Array.Copy(Template2, 0, result, 4 + Template1.Length + BiometricCbm.Crc16Length, Template2.Length);
				System.Array.Copy(Template2Crc, 0, result, 4 + Template1.Length + BiometricCbm.Crc16Length + Template2.Length, BiometricCbm.Crc16Length)	;
				break;

				case MediaTechnology.BiometricCBMPrime:

					// With CbmDataSize 352 and 32-byte blocks, this is 11 + 353 + 1 = 365 bytes: a
					// two-byte header plus eleven 32-byte blocks, each followed by one byte that
					// stays zero (at 34, 67, ..., 364).
					byteCount = ((BiometricCbm.CbmDataSize / BiometricCbm.PrimeCbmDataBlockSize) 
						+ (1 + BiometricCbm.CbmDataSize)) + 1;
					result = new byte[byteCount];
					result[0] = 0x03;
					result[1] = 0x01;

					// The flat 352-byte image holds the thresholds at 0..1, Template1 at 2..174
					// and Template2 at 175..347. Neither CRC nor Version is written in this
					// layout, so bytes 348..351 stay zero.
					byte[] cbmData = new byte[BiometricCbm.CbmDataSize];
					cbmData[0] = this.MatchingThreshold1;
					cbmData[1] = this.MatchingThreshold2;
					System.Array.Copy(Template1, 0, cbmData, 2, Template1.Length);
					System.Array.Copy(Template2, 0, cbmData, 2 + Template1.Length, Template2.Length);

					int cbmIndex = 0;
					int resultIndex = 2;
					// cbmIndex runs 0, 32, ..., 320, so all eleven blocks are copied and the last
					// one ends exactly at byte 351. resultIndex runs 2, 35, ..., 332, so at these
					// sizes the resultIndex guard never stops the loop.
					while (cbmIndex <= (BiometricCbm.CbmDataSize - BiometricCbm.PrimeCbmDataBlockSize))
					{
						if (resultIndex >= byteCount)
						{
							break;
						}
						System.Array.Copy(cbmData, cbmIndex, result, resultIndex, BiometricCbm.PrimeCbmDataBlockSize);
						cbmIndex += BiometricCbm.PrimeCbmDataBlockSize;
						resultIndex += (BiometricCbm.PrimeCbmDataBlockSize + 1);
					}
					break;

				case MediaTechnology.BiometricCBMPrimeJava:
					//Set Biometric array
					byteCount = BiometricCbm.CbmDataSize ;
					result = new byte[byteCount];
					result[0] = this.MatchingThreshold1;
					result[1] = this.MatchingThreshold2;
					System.Array.Copy(Template1, 0, result, 2, Template1.Length);
					System.Array.Copy(Template1Crc, 0, result, 2 + Template1.Length, Template1Crc.Length);

					System.Array.Copy(Template2, 0, result, 4 + Template1.Length, Template2.Length);
					System.Array.Copy(Template2Crc, 0, result, 4 + Template1.Length + Template2.Length, 
						Template2Crc.Length)	;

					break;
			}

			return result;
		}

		/// <summary>
		/// Try deserialization from data bytes to biometric
		/// </summary>
		/// <param name="byteArray"></param>
		/// <param name="mediaTechnology"></param>
		/// <param name="biometric"></param>
		/// <returns></returns>
		public static DeserializeInfo TryDeserialize (byte[] byteArray, MediaTechnology mediaTechnology, 
			out BiometricCbm biometric)
		{
			// biometric stays null whenever the returned info is not OK.
			biometric = null;

			// Inputs of CbmDataSize - Crc16Length = 350 bytes or fewer are rejected before the
			// technology is checked. The per-technology copies read further, through index 353 for
			// BiometricCBM and 351 for BiometricCBMPrimeJava, so callers must supply those full
			// lengths.
			if ((byteArray == null) || 
				(byteArray.Length <= (BiometricCbm.CbmDataSize - BiometricCbm.Crc16Length)))
			{
				return DeserializeInfo.InvalidDataStructure;
			}
					
			DeserializeInfo info = DeserializeInfo.OK;
			switch (mediaTechnology)
			{
				case MediaTechnology.Empty:		//default
				case MediaTechnology.Picopass:
				case MediaTechnology.LegicAdvant:
				case MediaTechnology.MifareDesFire:
				case MediaTechnology.MifareClassic:
				case MediaTechnology.Biometric:
				case MediaTechnology.ProximityCard:
				case MediaTechnology.Obsolete4:
				case MediaTechnology.Obsolete5:
				case MediaTechnology.Obsolete6:
				case MediaTechnology.Testing:			
					info = DeserializeInfo.InvalidDataStructureType;
					break;
				case MediaTechnology.BiometricCBM:
					biometric = new BiometricCbm();
					// Byte 1, the 0x04 written by Serialize, is not checked. The thresholds come
					// from bytes 2 and 3, and the copies use the offsets of the 384-byte layout.
					biometric.Version = byteArray[0];
					biometric.MatchingThreshold1 = byteArray[2];
					biometric.MatchingThreshold2 = byteArray[3];

					// These copies fill the arrays already owned by the new instance through its
					// getters, so no setter validation runs.
					System.Array.Copy(byteArray, 4, biometric.Template1, 0, BiometricCbm.TemplateSize);
					System.Array.Copy(byteArray, 4 + BiometricCbm.TemplateSize, biometric.Template1Crc, 0, 
						BiometricCbm.Crc16Length);

					System.Array.Copy(byteArray, 4 + BiometricCbm.TemplateSize + BiometricCbm.Crc16Length, 
						biometric.Template2, 0, BiometricCbm.TemplateSize);
					System.Array.Copy(byteArray, 4 + BiometricCbm.TemplateSize + BiometricCbm.Crc16Length 
						+ BiometricCbm.TemplateSize , biometric.Template2Crc, 0, BiometricCbm.Crc16Length);
					break;

				case MediaTechnology.BiometricCBMPrime:
					biometric = new BiometricCbm();
					// Version comes from the second header byte, which Serialize fixes at 0x01.
					// Bytes 2 and 3 are the first two bytes of the first data block, which hold
					// the thresholds.
					biometric.Version = byteArray[1];
					biometric.MatchingThreshold1 = byteArray[2];
					biometric.MatchingThreshold2 = byteArray[3];

					int resultIndex = VersionByteCounter;
					int cbmIndex = 0;
					byte[] cbmData = new byte[BiometricCbm.CbmDataSize];
					// This loop reverses the block packing: each pass copies 32 bytes and skips
					// the one byte that follows. For a 365-byte input, reads start at 2, 35, ...,
					// 332, and eleven blocks refill all 352 bytes of cbmData.
					while ((resultIndex < byteArray.Length) && (cbmIndex < cbmData.Length))
					{
						System.Array.Copy(byteArray, resultIndex, cbmData, cbmIndex, 
							BiometricCbm.PrimeCbmDataBlockSize);

						resultIndex += (BiometricCbm.PrimeCbmDataBlockSize + 1);
						cbmIndex += BiometricCbm.PrimeCbmDataBlockSize;
					}
					// The templates sit at 2 and 175 in the flat image. The CRC arrays stay zero
					// because this layout carries none.
					System.Array.Copy(cbmData, 2, biometric.Template1, 0, BiometricCbm.TemplateSize);
					System.Array.Copy(cbmData, 2 + BiometricCbm.TemplateSize
						, biometric.Template2, 0, BiometricCbm.TemplateSize);
					break;

				case MediaTechnology.BiometricCBMPrimeJava:
					// This layout has no version byte, so Version is fixed at 1.
					biometric = new BiometricCbm() {Version = 1 };

					biometric.MatchingThreshold1 = byteArray[0];
					biometric.MatchingThreshold2 = byteArray[1];
					System.Array.Copy(byteArray, 2, biometric.Template1, 0, BiometricCbm.TemplateSize);
					System.Array.Copy(byteArray, 2 + BiometricCbm.TemplateSize, biometric.Template1Crc, 0, 
						BiometricCbm.Crc16Length );

					System.Array.Copy(byteArray, 2 + BiometricCbm.TemplateSize + BiometricCbm.Crc16Length 
						, biometric.Template2, 0, BiometricCbm.TemplateSize);
					System.Array.Copy(byteArray, 2 + BiometricCbm.TemplateSize + BiometricCbm.Crc16Length 
						+ BiometricCbm.TemplateSize , biometric.Template2Crc, 0, BiometricCbm.Crc16Length);
					break;									

				// Catches MediaTechnology values not named above, so they are reported the same
				// way as the unsupported technologies.
				default:
					info = DeserializeInfo.InvalidDataStructureType;
					break;
			}
			
			return info;			
		}
		
	}
}

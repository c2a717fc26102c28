namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;

	using Symelor.Garlenor.DTO.Enumerations;
	using Symelor.Garlenor.DTO.Timing;


	/// <summary>
	/// Represents a single entry in the list of customer defined / customer-specific extensions.
	/// </summary>
	[Serializable()]
	public class CustomerExtensionEntry
	{
		#region Properties

		/// <summary>
		/// Tag number of the entry; Serialize encodes it in one byte below 128, as 0x81 plus one
		/// byte below 256, and as 0x82 plus two big-endian bytes below 65536.
		/// </summary>
		private uint _TagInt;
		/// <summary>
		/// Gets the tag.
		/// </summary>
		/// <value>The tag.</value>
		public uint TagInt
		{
			get
			{
				return _TagInt;
			}
		}

		/// <summary>
		/// Declared value length; Serialize pads or cuts Info to exactly this many bytes, so it can
		/// differ from Info.Length.
		/// </summary>
		private uint _LengthInt;
		/// <summary>
		/// Gets the length.
		/// </summary>
		/// <value>The length.</value>
		public uint LengthInt
		{
			get
			{
				return _LengthInt;
			}
		}

		private byte[] _Info;
		/// <summary>
		/// Gets the info.
		/// </summary>
		/// <value>The info.</value>
		public byte[] Info
		{
			get
			{
				return _Info;
			}
		}

		/// <summary>
		/// Gets and sets the time information for an office individual activation entry.
		/// </summary>
		/// <value>The date time.</value>
		public CardLinkDateTime dateTime
		{
			get
			{
				// Only a six-byte value is read as a time: year as two BCD bytes (century then
				// year), then month, day, hour and minute, with seconds always 0.
				if (_Info.Length == 6)
				{
					try
					{
						// Example: bytes 20 24 03 15 09 30 give year 20*100+24 = 2024, March 15th,
						// 09:30.
						return new CardLinkDateTime(
							BCD2Dec(_Info[0]) * 100 + BCD2Dec(_Info[1]),
							BCD2Dec(_Info[2]),
							BCD2Dec(_Info[3]),
							BCD2Dec(_Info[4]),
							BCD2Dec(_Info[5]),
							0);
					}
					catch
					{
						return default(CardLinkDateTime);
					}
				}
				else
				{
					return default(CardLinkDateTime);
				}
			}
			// The setter ignores the value, so writing this property never changes Info.
			set
			{
				// Actually not supported currently...
			}
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomerExtensionEntry"/> class.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="length">The length in bytes.</param>
		/// <param name="info">The information.</param>
		public CustomerExtensionEntry
			(
			uint tag,
			uint length,
			byte[] info
			)
		{
			_TagInt = tag;
			_LengthInt = length;
			_Info = info;
		}
		#endregion


		#region Methods
		/// <summary>
		/// Serializes this custom extension entry into its byte array representation.
		/// </summary>
		/// <returns></returns>
		public byte[] Serialize()
		{
			List<byte> byteList = new List<byte>();
			List<byte> tempByteList = new List<byte>();

			// Tag
			if (_TagInt < 128)
			{
				byteList.Add((byte)_TagInt);
			}
			else if (_TagInt < 256)
			{
				byteList.Add(0x81);
				byteList.Add((byte)_TagInt);
			}
			else if (_TagInt < 65536)
			{
				byteList.Add(0x82);
				tempByteList = new List<byte>(BitConverter.GetBytes((ushort)_TagInt));
				// BitConverter follows the machine byte order; reversing on little-endian hardware
				// makes the two bytes big-endian, as TryDeserialize reads them back.
				if (BitConverter.IsLittleEndian)
				{
					tempByteList.Reverse();
				}
				byteList.AddRange(tempByteList);
			}
			else
			{
				throw new NotImplementedException("Tags > 65535 not implemented");
			}


			// Length
			if (_LengthInt < 128)
			{
				byteList.Add((byte)_LengthInt);
			}
			else if (_LengthInt < 256)
			{
				byteList.Add(0x81);
				byteList.Add((byte)_LengthInt);
			}
			else if (_LengthInt < 65536)
			{
				byteList.Add(0x82);
				tempByteList = new List<byte>(BitConverter.GetBytes((ushort)_LengthInt));
				if (BitConverter.IsLittleEndian)
				{
					tempByteList.Reverse();
				}
				byteList.AddRange(tempByteList);
			}
			else
			{
				throw new NotImplementedException("Length > 65535 not implemented");
			}


			// Value/Info (byte for byte)
			if (_Info.Length == _LengthInt)
			{
				byteList.AddRange(_Info);
			}
			else if (_Info.Length < _LengthInt)
			{
				byteList.AddRange(_Info);
				// Example: length 4 with Info 0A 0B gives 0A 0B 00 00.
				byteList.AddRange(new byte[_LengthInt - _Info.Length]);
			}
			else // Trim last parts
			{
				byte[] tempByte = new byte[_LengthInt];
				Array.Copy(_Info, tempByte, _LengthInt);
				byteList.AddRange(tempByte);
			}

			return byteList.ToArray();
		}

		/// <summary>
		/// Converts a byte instance, that is given in BCD format into a decimal number.
		/// </summary>
		/// <param name="bcd">Number in BCD code.</param>
		/// <returns>Decimal number</returns>
		internal static int BCD2Dec(byte bcd)
		{
			// Each nibble is one decimal digit; example 0x59 gives 5*10 + 9 = 59. Nibbles above 9
			// are not rejected, so 0x1F gives 25.
			return ((bcd & 0x0f) + ((bcd >> 4) & 0x0f) * 10);
		}


		/// <summary>
		/// Converts a decimal value into its BCD representation.
		/// </summary>
		/// <param name="dec">The decimal value.</param>
		/// <returns>BCD representation</returns>
		internal static byte Dec2BCD(int dec)
		{
			// Values above 99 do not fit into two BCD digits and become 0xFF; example 42 gives
			// 0x42.
			if (dec > 99)
			{
				return 0xff;
			}
			return Convert.ToByte((dec % 10) + ((dec / 10 % 10) << 4));
		}


		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return String.Format
				(
				"{0}{1}",
				(TagInt.ToString().PadRight(8) + LengthInt.ToString()).PadRight(17),
				BitConverter.ToString(Info).Replace("-", "")
				);
		}

		#endregion
	} // class CustomerExtensionEntry




	/// <summary>
	/// A collection of custom extension entries.
	/// </summary>
	[Serializable()]
	public class CustomerExtensionCollection : IEnumerable
	{
		#region Properties
		private List<CustomerExtensionEntry> _CustomExtensionList;
		private List<CustomerExtensionEntry> CustomExtensionEntries
		{
			get
			{
				return _CustomExtensionList;
			}
		}

		/// <summary>
		/// Only stored here; Add does not check the count against it.
		/// </summary>
		private int _MaxCustomExtensionEntries;
		/// <summary>
		/// Gets and sets the MaxCustomExtensionEntries.
		/// </summary>
		public int MaxCustomExtensionEntries
		{
			get
			{
				return _MaxCustomExtensionEntries;
			}
			set
			{
				_MaxCustomExtensionEntries = value;
			}
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public int Count
		{
			get
			{
				return CustomExtensionEntries.Count;
			}
		}

		/// <summary>
		/// Gets the <see cref="CustomerExtensionEntry"/> with the specified index.
		/// </summary>
		public CustomerExtensionEntry this[int index]
		{
			get
			{
				return CustomExtensionEntries[index];
			}
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomerExtensionCollection"/> class.
		/// </summary>
		public CustomerExtensionCollection()
		{
			// Initialize the members with default values.
			_CustomExtensionList = new List<CustomerExtensionEntry>();
			MaxCustomExtensionEntries = 0;
		}
		#endregion


		#region Methods

		public IEnumerator GetEnumerator()
		{
			return CustomExtensionEntries.GetEnumerator();
		}

		/// <summary>
		/// Adds a custom extension entry.
		/// </summary>
		public void Add(CustomerExtensionEntry item)
		{
			CustomExtensionEntries.Add(item);
		}



		/// <summary>
		/// Sorts this instance.
		/// </summary>
		internal void Sort()
		{
			CustomExtensionEntries.Sort(new CustomExtensionComparer(ListSortDirection.Ascending));
		}


		/// <summary>
		/// Serializes this instance to a byte array.
		/// </summary>
		/// <returns>Byte array.</returns>
		public byte[] Serialize()
		{
			List<byte> byteList = new List<byte>();
			foreach (CustomerExtensionEntry customExtension in this)
			{
				byte[] tempByteArray = customExtension.Serialize();
				byteList.AddRange(tempByteArray);
			}
			return byteList.ToArray();
		}


		public override string ToString()
		{
			return String.Format
				(
				"Count = {0}",
				CustomExtensionEntries.Count
				);
		}

		/// <summary>
		/// Deserialize a byte array into a new instance of the CustomerExtensionCollection type.
		/// </summary>
		/// <param name="byteArray"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public static DeserializeInfo TryDeserialize(byte[] byteArray, out CustomerExtensionCollection result)
		{
			// Null or empty input is a valid empty collection, not an error.
			if ((byteArray == null) || (byteArray.Length == 0))
			{
				result = new CustomerExtensionCollection();
				return DeserializeInfo.OK;
			}

			result = new CustomerExtensionCollection();

			uint tag;
			uint length;
			byte[] value;

			int i = 0;
			try
			{
				// Each pass reads one tag, one length and the value; the loop ends only when the
				// last value ends exactly at the array end.
				while (i < byteArray.Length)
				{
					// Determine the tag
					if (byteArray[i] < 128)
					{
						tag = (uint)(byteArray[i]);
						i++;
					}
					else if (byteArray[i] == 0x80)
					{
						// Indefinite length encoding doesn't make sense in data structures here.
						return DeserializeInfo.InvalidDataStructure;
					}
					else if (byteArray[i] == 0x81)
					{
						// Reading past the end here or in the value copy throws, which the catch
						// below turns into InvalidDataStructure.
						tag = (uint)(byteArray[i + 1]);
						i += 2;
					}
					else if (byteArray[i] == 0x82)
					{
						// Long form tag: two bytes, big-endian; example 0x82 0x01 0x2C gives 300.
						tag = (uint)((byteArray[i + 1] * 256) + byteArray[i + 2]);
						i += 3;
					}
					else
					{
						return DeserializeInfo.InvalidDataStructure;
					}

					// Determine the length
					if (byteArray[i] < 128)
					{
						length = (uint)(byteArray[i]);
						i++;
					}
					else if (byteArray[i] == 0x80)
					{
						// Indefinite length encoding doesn't make sense in data structures here.
						return DeserializeInfo.InvalidDataStructure;
					}
					else if (byteArray[i] == 0x81)
					{
						length = (uint)(byteArray[i + 1]);
						i += 2;

					}
					else if (byteArray[i] == 0x82)
					{
						length = (uint)(byteArray[i + 1] * 256 + byteArray[i + 2]);
						i += 3;

					}
					else
					{
						return DeserializeInfo.InvalidDataStructure;
					}

					// Determine the value
					value = new byte[length];
					// A length larger than the remaining bytes makes Array.Copy throw, so
					// truncated data is rejected rather than padded.
					Array.Copy(byteArray, i, value, 0, length);

					// Add the information to the collection
					result.Add(new CustomerExtensionEntry(tag, length, value));
					i += ((int)length);
				}
			}
			catch
			{
				return DeserializeInfo.InvalidDataStructure;
			}
			return DeserializeInfo.OK;
		}
		#endregion
	} // class CustomerExtensionCollection


	/// <summary>
	/// Class used for specialized sorting of a list of CustomExtensionEntry entries.
	/// </summary>
	[Serializable()]
	public class CustomExtensionComparer : IComparer<CustomerExtensionEntry>
	{
		#region Properties
		private ListSortDirection _SortDirection;
		private ListSortDirection SortDirection
		{
			get
			{
				return _SortDirection;
			}
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomExtensionComparer"/> class.
		/// </summary>
		/// <param name="sortDirection">Sort direction.</param>
		public CustomExtensionComparer
			(
			ListSortDirection sortDirection
			)
		{
			_SortDirection = sortDirection;
		}
		#endregion


		#region Methods

		/// <summary>
		/// Compares two custom extension entries against each other.
		/// </summary>
		/// <param name="customExtensionEntry1">CustomExtensionEntry 1.</param>
		/// <param name="customExtensionEntry2">CustomExtensionEntry 2.</param>
		/// <returns>0, if the objects are equal; -1, if object 1 is smaller; 1, if object 1 is bigger</returns>
		public int Compare
			(
			CustomerExtensionEntry customExtensionEntry1,
			CustomerExtensionEntry customExtensionEntry2
			)
		{
			int result = 0;

			// Only null entries are ordered, nulls first; any two non-null entries compare as
			// equal.
			if (customExtensionEntry1 == null && customExtensionEntry2 == null)
			{
				result = 0;
			}
			else if (customExtensionEntry1 == null)
			{
				result = -1;
			}
			else if (customExtensionEntry2 == null)
			{
				result = 1;
			}

			// Descending only flips a non-zero result; equal entries stay 0.
			if (SortDirection == ListSortDirection.Descending && result != 0)
			{
				if (result >= 0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			return result;
		}
		#endregion
	} // class CustomExtensionComparer
} // namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS

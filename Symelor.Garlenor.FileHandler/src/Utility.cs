/*
 * Converts values to and from little-endian byte buffers for a file format, and provides helpers
 * for 0x7D/0x7E byte stuffing, a bitwise CRC, BCD digits, two-byte character text and dates. Most
 * writers and readers take a byte array and a ref index, then advance the index by the bytes
 * consumed. This lets callers chain calls to lay out or parse consecutive fields with one cursor.
 * The Get*Value and Get*Data wrappers start from index 0 and suit standalone fields.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler
{
	internal abstract class Utility
	{
		/// <summary>
		/// Overlays four bytes on one int, so the bytes are read or written in the platform's byte
		/// order. Byte0 is the lowest byte on a little-endian machine.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		private struct IntByteArray
		{
			[FieldOffset(0)]
			internal int Int32;
			[FieldOffset(0)]
			internal byte Byte0;
			[FieldOffset(1)]
			internal byte Byte1;
			[FieldOffset(2)]
			internal byte Byte2;
			[FieldOffset(3)]
			internal byte Byte3;
		}

		internal const int CommCrcPattern = 33800;
		internal const int CommCRCStartVal = 65535;
		internal const int CommCRCEnd = 61624;

		/// <summary>
		/// Writes the lowest byte first. The array must have eight free bytes from index, or the
		/// write throws partway through.
		/// </summary>
		internal static void ULongToArray(byte[] array, ref int index, ulong val)
		{
			array[index] = Convert.ToByte(val & 0xFF);
			array[index + 1] = Convert.ToByte((val >> 8) & 0xFF);
			array[index + 2] = Convert.ToByte((val >> 16) & 0xFF);
			array[index + 3] = Convert.ToByte((val >> 24) & 0xFF);
			array[index + 4] = Convert.ToByte((val >> 32) & 0xFF);
			array[index + 5] = Convert.ToByte((val >> 40) & 0xFF);
			array[index + 6] = Convert.ToByte((val >> 48) & 0xFF);
			array[index + 7] = Convert.ToByte((val >> 56) & 0xFF);
			index += 8;
		}

		/// <summary>
		/// Little-endian: 0x1234 is written as 0x34, 0x12 and index advances by 2.
		/// </summary>
		internal static void UShortToArray(byte[] array, ref int index, ushort val)
		{
			array[index] = Convert.ToByte(val & 0xFF);
			array[index + 1] = Convert.ToByte(val >> 8);
			index += 2;
		}

		internal static void UIntToArray(byte[] array, ref int index, uint val)
		{
			array[index] = Convert.ToByte(val & 0xFF);
			array[index + 1] = Convert.ToByte((val >> 8) & 0xFF);
			array[index + 2] = Convert.ToByte((val >> 16) & 0xFF);
			array[index + 3] = Convert.ToByte((val >> 24) & 0xFF);
			index += 4;
		}

		/// <summary>
		/// Stores only the low 24 bits of val. Any higher byte is dropped.
		/// </summary>
		internal static void ThreeBytesToArray(byte[] array, ref int index, uint val)
		{
			array[index] = Convert.ToByte(val & 0xFF);
			array[index + 1] = Convert.ToByte((val >> 8) & 0xFF);
			array[index + 2] = Convert.ToByte((val >> 16) & 0xFF);
			index += 3;
		}

		internal static void ByteToArray(byte[] array, ref int index, byte val)
		{
			array[index] = val;
			index += 1;
		}

		internal static void SByteToArray(byte[] array, ref int index, sbyte val)
		{
			array[index] = unchecked((byte)val);
			index += 1;
		}

		/// <summary>
		/// Writes one byte per char with no terminator. Convert.ToByte throws OverflowException for
		/// any char above 255.
		/// </summary>
		internal static void StringToArray(byte[] array, ref int index, string val)
		{
			for (var lenC = 0; lenC < val.Length; lenC++)
			{
				array[index] = Convert.ToByte(val[lenC]);
				index++;
			}
		}

		/// <summary>
		/// Writes exactly targetLen bytes: longer text is cut and shorter text is padded with
		/// filler. For example, "AB" with targetLen 4 and '\0' gives 41 42 00 00.
		/// </summary>
		internal static void StringToArray(byte[] array, ref int index, string val, int targetLen, char filler)
		{
			var lenC = 0;
			if (targetLen < val.Length)
			{
				for (lenC = 0; lenC < targetLen; lenC++)
				{
					array[index] = Convert.ToByte(val[lenC]);
					index++;
				}
				return;
			}
			if (targetLen == val.Length)
			{
				StringToArray(array, ref index, val);
				return;
			}
			for (lenC = 0; lenC < val.Length; lenC++)
			{
				array[index] = Convert.ToByte(val[lenC]);
				index++;
			}
			for (lenC = 0; lenC < targetLen - val.Length; lenC++)
			{
				array[index] = Convert.ToByte(filler);
				index++;
			}
		}

		/// <summary>
		/// A null string is treated as empty, so the field becomes targetLen zero bytes.
		/// </summary>
		internal static void StringToArray(byte[] array, ref int index, string val, int targetLen)
		{
			if (val == null)
			{
				val = "";
			}
			StringToArray(array, ref index, val, targetLen, '\0');
		}

		/// <summary>
		/// Returns null, not an empty array, for null or empty input.
		/// </summary>
		internal static byte[] StringToArray(string val)
		{
			if (val == null)
			{
				return null;
			}
			if (val.Length == 0)
			{
				return null;
			}
			var data = new byte[val.Length];
			var index = 0;
			StringToArray(data, ref index, val);
			return data;
		}

		/// <summary>
		/// The width depends on the digit count: 1–2 digits give one byte, 3–4 a ushort and 5–8 a
		/// uint, each little-endian. So "1234" becomes 0x34 0x12.
		/// </summary>
		internal static void HexStringToArray(byte[] array, ref int index, string val)
		{
			if (val.Length < 3)
			{
				ByteToArray(array, ref index, Convert.ToByte(val, 16));
				return;
			}
			if (val.Length < 5)
			{
				// Base-16 parsing into Int16 reads "FFFF" as -1. The unchecked cast turns it back
				// into 0xFFFF.
				UShortToArray(array, ref index, unchecked((ushort)Convert.ToInt16(val, 16)));
				return;
			}
			if (val.Length < 9)
			{
				UIntToArray(array, ref index, unchecked((uint)Convert.ToInt32(val, 16)));
				return;
			}
			throw new ArgumentException("String value too long");
		}

		internal static void ArrayToArray(byte[] targetArray, ref int index, byte[] sourceArray)
		{
			for (var cDatC = 0; cDatC < sourceArray.Length; cDatC++)
			{
				targetArray[index] = sourceArray[cDatC];
				index++;
			}
		}

		/// <summary>
		/// Copies size bytes starting at index, and zero-fills any part beyond the source. With a
		/// source of length 3, index 2 and size 3, the result is [s2, 0, 0] and index becomes 5.
		/// </summary>
		internal static byte[] ArrayToArray(byte[] sourceArray, ref int index, int size)
		{
			var resultArray = new byte[size];
			for (var i = 0; i < size; i++)
			{
				if (index + i < sourceArray.Length)
				{
					resultArray[i] = sourceArray[index + i];
				}
				else
				{
					resultArray[i] = 0;
				}
			}
			index += size;
			return resultArray;
		}

		/// <summary>
		/// Each byte becomes the char with the same code. Positions past the array end stay '\0',
		/// and index still advances by the full Length.
		/// </summary>
		internal static string ArrayToString(byte[] array, ref int index, int Length)
		{
			var val = new char[Length];

			for (var cLenC = 0; (cLenC < Length) && (cLenC + index < array.Length); cLenC++)
			{
				val[cLenC] = Convert.ToChar(array[cLenC + index]);
			}
			index += Length;
			return new string(val);
		}

		/// <summary>
		/// Two uppercase digits per byte, so {0x0A, 0xFF} gives "0AFF". Null gives an empty string.
		/// </summary>
		internal static string ArrayToHexString(byte[] array)
		{
			if (array == null)
			{
				return "";
			}

			var val = "";
			foreach (var b in array)
			{
				if (b < 0x10)
				{
					val += "0";
				}
				val += b.ToString("X", CultureInfo.InvariantCulture);
			}
			return val;
		}

		/// <summary>
		/// The byte at index is the lowest, so {0x01, 0x02, 0x03} reads as 0x030201 = 197121.
		/// </summary>
		internal static uint ArrayToThreeBytes(byte[] array, ref int index)
		{
			var val = array[index] + Convert.ToUInt32(array[index + 1] * 256) + Convert.ToUInt32(array[index + 2] * Math.Pow(256, 2));
			index += 3;
			return val;
		}

		internal static ulong ArrayToULong(byte[] array, ref int index)
		{
			var val = (ulong)array[index] + Convert.ToUInt32(array[index + 1] * 0x100) + Convert.ToUInt32(array[index + 2] * Math.Pow(0x100, 2)) + Convert.ToUInt32(array[index + 3] * Math.Pow(0x100, 3)) + Convert.ToUInt64(array[index + 4] * Math.Pow(0x100, 4)) + Convert.ToUInt64(array[index + 5] * Math.Pow(0x100, 5)) + Convert.ToUInt64(array[index + 6] * Math.Pow(0x100, 6)) + Convert.ToUInt64(array[index + 7] * Math.Pow(0x100, 7));
			index += 8;
			return val;
		}

		internal static uint ArrayToUInt(byte[] array, ref int index)
		{
			var val = array[index] + Convert.ToUInt32(array[index + 1] * 0x100) + Convert.ToUInt32(array[index + 2] * Math.Pow(0x100, 2)) + Convert.ToUInt32(array[index + 3] * Math.Pow(0x100, 3));
			index += 4;
			return val;
		}

		/// <summary>
		/// The high byte is scaled by 0x100 first, then the low byte is added.
		/// </summary>
		internal static ushort ArrayToUShort(byte[] array, ref int index)
		{
			var val = Convert.ToUInt16(array[index + 1] * 0x100);
			val += array[index];
			index += 2;
			return val;
		}

		internal static byte ArrayToByte(byte[] array, ref int index)
		{
			var val = array[index];
			index += 1;
			return val;
		}

		internal static sbyte ArrayToSByte(byte[] array, ref int index)
		{
			var val = unchecked((sbyte)array[index]);
			index += 1;
			return val;
		}

		/// <summary>
		/// Byte stuffing: 0x7D becomes 0x7D 0x5D and 0x7E becomes 0x7D 0x5E. The first pass sizes
		/// the output exactly, so {0x01, 0x7E} yields a 3-byte array 01 7D 5E.
		/// </summary>
		internal static byte[] Escape(byte[] source)
		{
			//count needed size
			var size = 0;
			foreach (var val in source)
			{
				if ((val == 0x7D) || (val == 0x7E))
				{
					size += 2;
				}
				else
				{
					size++;
				}
			}

			var dest = new byte[size];
			var x = 0;
			foreach (var t in source)
			{
				if (t == 0x7D)
				{
					dest[x] = 0x7D;
					x++;
					dest[x] = 0x5D;
				}
				else
					if (t == 0x7E)
				{
					dest[x] = 0x7D;
					x++;
					dest[x] = 0x5E;
				}
				else
				{
					dest[x] = t;
				}
				x++;
			}
			return dest;
		}

		/// <summary>
		/// Processes the byte least significant bit first over eight rounds. When the low bits of
		/// val and CRCSum differ, the shifted sum is XORed with CommCrcPattern; otherwise it is
		/// only shifted.
		/// </summary>
		internal static int CalculateCRC(int CRCSum, byte val)
		{
			for (var z = 0; z < 8; z++)
			{
				if (((val ^ CRCSum) & 0x01) > 0)
				{
					CRCSum = CRCSum >> 1;
					CRCSum ^= CommCrcPattern;
				}
				else
				{
					CRCSum = CRCSum >> 1;
				}
				val = (byte)(val >> 1);
			}
			return CRCSum;
		}

		/// <summary>
		/// The running sum starts at 0, so a null or empty array gives 0.
		/// </summary>
		internal static int CalculateCRC(byte[] array)
		{
			if (array == null)
			{
				return 0;
			}

			var crcValue = 0;
			foreach (var val in array)
			{
				crcValue = CalculateCRC(crcValue, val);
			}

			return crcValue;
		}

		/// <summary>
		/// Packs tens into the high nibble and units into the low, so 42 becomes 0x42. Values over
		/// 99 give 0xFF. A negative value makes Convert.ToByte throw.
		/// </summary>
		internal static byte Dec2BCD(int dec)
		{
			if (dec > 99)
			{
				return 0xFF;
			}
			return Convert.ToByte(dec % 10 + (((dec / 10) % 10) << 4));
		}

		/// <summary>
		/// Nibbles are not range-checked: 0x42 gives 42, but 0xFF gives 165.
		/// </summary>
		internal static int BCD2Dec(byte bcd)
		{
			return (bcd & 0xF) + (((bcd >> 4) & 0xF) * 10);
		}

		/// <summary>
		/// Two null arrays count as equal. One null array against a non-null one does not.
		/// </summary>
		internal static bool ArrayHaveSameContent(byte[] array1, byte[] array2)
		{
			if (array1 == null)
			{
				return array2 == null;
			}
			if (array2 == null)
			{
				return array1 == null;
			}
			if (array1.Length != array2.Length)
			{
				return false;
			}
			for (var i = 0; i < array1.Length; i++)
			{
				if (array1[i] != array2[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Removes trailing '\0' and spaces only. Leading ones are kept.
		/// </summary>
		public static string TrimString(string val)
		{
			var trimChars = new[] { '\0', ' ' };
			return val.TrimEnd(trimChars);
		}

		/// <summary>
		/// Stores two bytes per char, taken from the low half of the code point. Null gives an
		/// empty array.
		/// </summary>
		internal static byte[] ConvertFromUnicodeString(string val)
		{
			if (val == null)
			{
				return new byte[0];
			}
			var dataArray = new byte[val.Length * 2];
			var intAsByteArray = new IntByteArray();
			for (var i = 0; i < val.Length; i++)
			{
				intAsByteArray.Int32 = char.ConvertToUtf32(val, i);
				dataArray[i * 2] = intAsByteArray.Byte0;
				dataArray[i * 2 + 1] = intAsByteArray.Byte1;
			}
			return dataArray;
		}

		/// <summary>
		/// Odd lengths are logged when logging is on and then rejected with FormatException.
		/// </summary>
		internal static string ConvertToUnicodeString(byte[] array)
		{
			if (array == null)
			{
				return string.Empty;
			}
			if ((array.Length % 2) != 0)
			{
				if(Logger.IsOn)
				{
					Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "The byte array can not be converted due to odd number of bytes!");
				}
				throw new FormatException("The byte array can not be converted due to odd number of bytes!");
			}

			// Byte2 and Byte3 stay zero from construction, so each pair forms a value up to
			// 0xFFFF. ConvertFromUtf32 throws for values in the surrogate range.
			var intAsByteArray = new IntByteArray();
			var builder = new StringBuilder();
			for (var i = 0; i < array.Length; i += 2)
			{
				intAsByteArray.Byte0 = array[i];
				intAsByteArray.Byte1 = array[i + 1];
				builder.Append(char.ConvertFromUtf32(intAsByteArray.Int32));
			}
			return builder.ToString();
		}

		public static ushort GetUshortValue(byte[] data)
		{
			var index = 0;
			var result =  ArrayToUShort(data, ref index);
			return result;
		}
		public static byte[] GetUshortData(Int32 val)
		{
			var value = (ushort)val;
			var index = 0;
			var result = new byte[2];
			UShortToArray(result, ref index, value);
			return result;
		}
		public static uint GetUintValue(byte[] data)
		{
			var index = 0;
			var result = ArrayToUInt(data, ref index);
			return result;
		}
		public static byte[] GetUintData(uint val)
		{
			var value = val;
			var index = 0;
			var result = new byte[4];
			UIntToArray(result, ref index, value);
			return result;
		}
		/// <summary>
		/// Each byte maps to one char, and trailing '\0' padding is removed.
		/// </summary>
		public static string GetStringValue(byte[] data)
		{
			if (data == null || data.Length == 0)
				return string.Empty;
			var character = new char[data.Length];
			var charsToTrim = new[] { '\0' };
			for (var i = 0; i < data.Length; i++)
			{
				character[i] = (char)data[i];
			}
			var result = new string(character);

			return result.TrimEnd(charsToTrim);
		}
		/// <summary>
		/// Odd-length text gets one '\0' appended, so the byte count is always even.
		/// </summary>
		public static byte[] GetStringData(string aString)
		{
			if (aString == null)
				return Array.Empty<byte>();
			var index = 0;
			if (aString.Length % 2 == 1)
				aString += '\0';
			var byteArray = new byte[aString.Length];
			StringToArray(byteArray, ref index, aString);
			return byteArray;
		}
		/// <summary>
		/// Parses with de-CH culture rules. Unparseable text yields DateTime.MinValue instead of an
		/// exception.
		/// </summary>
		public static DateTime GetDateTimeValue(byte[] dateTime)
		{
			try
			{
				return DateTime.Parse(
					GetStringValue(dateTime),
					CultureInfo.GetCultureInfo("de-CH"));
			}
			catch (FormatException)
			{
				return DateTime.MinValue;
			}
		}
		/// <summary>
		/// Produces "dd.MM.yy HH:mm:ss", which is 17 chars and therefore padded to 18 bytes by
		/// GetStringData.
		/// </summary>
		public static byte[] GetDateTimeData(DateTime dateTime)
		{
			return GetStringData(string.Format(CultureInfo.GetCultureInfo("de-CH"), "{0:dd.MM.yy HH:mm:ss}", dateTime));
		}
	}
}

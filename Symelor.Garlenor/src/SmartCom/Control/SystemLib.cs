/*
 * Serializes values into byte arrays and parses them back, least significant byte first. Each
 * helper writes or reads at a cursor that the caller owns and passes by ref, then moves that
 * cursor past the field, so calls chain field after field through a frame. Strings map one
 * character to one byte, and fixed-length variants cut or pad them. The class also escapes 0x7D
 * and 0x7E bytes, computes a bitwise CRC, converts two-digit BCD, compares arrays and trims
 * padding from strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.SmartCom.Control
{
  internal class SystemLib
  {
    internal const int CommCrcPattern = 0x8408;
    internal const int CommCRCStartVal = 0xFFFF;
    internal const int CommCRCEnd = 0xF0B8;

    /// <summary>
    /// Writes eight bytes, low byte first, then adds 8 to index: 0x0102030405060708 becomes 08 07
    /// 06 05 04 03 02 01. The caller must leave room in the array. A short array throws
    /// IndexOutOfRangeException after some bytes are already written, and index stays unchanged.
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
    /// Only the low 24 bits survive the masks: 0x12345678 writes 78 56 34.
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
      index++;
    }

    internal static void SByteToArray(byte[] array, ref int index, sbyte val)
    {
      array[index] = (byte)val;
      index++;
    }

    /// <summary>
    /// Writes one byte per character. A character above U+00FF makes Convert.ToByte throw
    /// OverflowException.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Convert.ToByte(System.Char)")]
    internal static void StringToArray(byte[] array, ref int index, string val)
    {
      for (int j = 0; j < val.Length; j++)
      {
        array[index] = Convert.ToByte(val[j]);
        index++;
      }
    }

    /// <summary>
    /// Writes exactly targetLen bytes: a longer string is cut, an equal one is copied whole, and a
    /// shorter one is followed by filler bytes. Example: "AB" with targetLen 4 and filler '\0'
    /// writes 41 42 00 00 and adds 4 to index.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Convert.ToByte(System.Char)")]
    internal static void StringToArray(byte[] array, ref int index, string val, int targetLen, char filler)
    {
      int i=0;
      if (targetLen < val.Length)
      {
        for (i = 0; i < targetLen; i++)
        {
          array[index] = Convert.ToByte(val[i]);
          index++;
        }
      }
      else if (targetLen == val.Length)
      {
        StringToArray(array, ref index, val);
      }
      else
      {
        for (i = 0; i < val.Length; i++)
        {
          array[index] = Convert.ToByte(val[i]);
          index++;
        }
        for (i = 0; i < (targetLen - val.Length); i++)
        {
          array[index] = Convert.ToByte(filler);
          index++;
        }
      }
    }

    /// <summary>
    /// A null string counts as empty, so the field becomes targetLen zero bytes.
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
    /// Null or empty input returns null rather than an empty array.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Convert.ToByte(System.Char)")]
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
      byte[] s = new byte[val.Length];
      int i = 0;
      StringToArray(s, ref i, val);
      return s;
    }

    /// <summary>
    /// The width follows the digit count: up to 2 digits give one byte, up to 4 give a
    /// little-endian ushort, up to 8 give a uint. "1A2B" writes 2B 1A, and "123" also takes two
    /// bytes, 23 01.
    /// </summary>
    internal static void HexStringToArray(byte[] array, ref int index, string val)
    {
      if (val.Length <= 2)
      {
        ByteToArray(array, ref index, Convert.ToByte(val, 16));
      }
      else if (val.Length <= 4)
      {
        UShortToArray(array, ref index, Convert.ToUInt16(val, 16));
      }
      else if (val.Length <= 8)
      {
        UIntToArray(array, ref index, Convert.ToUInt32(val, 16));
      }
      else
      {
        throw new ArgumentException("String value too long");
      }
    }

    internal static void ArrayToArray(byte[] targetArray, ref int index, byte[] sourceArray)
    {
      for (int i = 0; i < sourceArray.Length; i++)
      {
        targetArray[index] = sourceArray[i];
        index++;
      }
    }

    /// <summary>
    /// Positions past the end of sourceArray come back as zero instead of throwing, and index still
    /// advances by size. Example: a 5-byte source read at index 3 with size 4 yields its last two
    /// bytes, then 00 00, and index becomes 7.
    /// </summary>
    internal static byte[] ArrayToArray(byte[] sourceArray, ref int index, int size)
    {
      byte[] targetArray = new byte[size];

      for (int i = 0; i < size; i++)
      {
        if (index + i < sourceArray.Length)
        {
          targetArray[i] = sourceArray[index + i];
        }
        else
        {
          targetArray[i] = 0;
        }
      }
      index = index + size;
      return targetArray;
    }

    /// <summary>
    /// Each byte becomes the char with the same code. Positions past the end of the array stay '\0'
    /// in the result, and index advances by Length either way.
    /// </summary>
    internal static string ArrayToString(byte[] array, ref int index, int Length)
    {
      char[] sb = new char[Length];

      for (int i = 0; (i < Length) && ((i + index) < array.Length); i++)
      {
        sb[i] = Convert.ToChar(array[i + index]);
      }
      index += Length;
      return new string(sb);
    }

    /// <summary>
    /// Produces two upper-case hex digits per byte with no separator. Bytes below 16 get the
    /// leading zero that ToString("X") would drop, so {0x0A, 0xFF} gives "0AFF".
    /// </summary>
    internal static string ArrayToHexString(byte[] array)
    {
      if (array == null)
      {
        return "";
      }
      string s = "";
      foreach (byte b in array)
      {
        if (b < 16)
        {
          s += "0";
        }
        s += b.ToString("X");
      }
      return s;
    }

    /// <summary>
    /// Reads three bytes little-endian: 56 34 12 gives 0x123456. The Math.Pow products are whole
    /// numbers that a double holds exactly, so converting back does not round.
    /// </summary>
    internal static uint ArrayToThreeBytes(byte[] array, ref int index)
    {
      uint val = array[index] + (Convert.ToUInt32(array[index + 1] * 256)) + (Convert.ToUInt32(array[index + 2] * Math.Pow(256, 2)));
      index = index + 3;
      return val;

    }

    internal static ulong ArrayToULong(byte[] array, ref int index)
    {
      ulong val = (ulong)array[index]
                      + (ulong)(Convert.ToUInt32(array[index + 1] * 256))
                      + (Convert.ToUInt32(array[index + 2] * Math.Pow(256, 2)))
                      + (Convert.ToUInt32(array[index + 3] * Math.Pow(256, 3)))
                      + (Convert.ToUInt64(array[index + 4] * Math.Pow(256, 4)))
                      + (Convert.ToUInt64(array[index + 5] * Math.Pow(256, 5)))
                      + (Convert.ToUInt64(array[index + 6] * Math.Pow(256, 6)))
                      + (Convert.ToUInt64(array[index + 7] * Math.Pow(256, 7)));
      index = index + 8;
      return val;
    }

    internal static uint ArrayToUInt(byte[] array, ref int index)
    {
      uint val = array[index]
                     + (Convert.ToUInt32(array[index + 1] * 256))
                     + (Convert.ToUInt32(array[index + 2] * Math.Pow(256, 2)))
                     + (Convert.ToUInt32(array[index + 3] * Math.Pow(256, 3)));
      index = index + 4;
      return val;
    }

    internal static ushort ArrayToUShort(byte[] array, ref int index)
    {
      ushort val = (ushort)(array[index] + Convert.ToUInt16(array[index + 1] * 256));
      index = index + 2;
      return val;
    }

    internal static byte ArrayToByte(byte[] array, ref int index)
    {
      byte val = array[index];
      index++;
      return val;
    }

    internal static sbyte ArrayToSByte(byte[] array, ref int index)
    {
      sbyte val = (sbyte)array[index];
      index++;
      return val;
    }

    /// <summary>
    /// Each 0x7D or 0x7E becomes 0x7D followed by the original byte with bit 0x20 cleared (0x5D or
    /// 0x5E); every other byte is copied unchanged. The first pass sizes the result exactly and the
    /// second pass fills it. Example: 01 7E 02 becomes 01 7D 5E 02.
    /// </summary>
    internal static byte[] Escape(byte[] source)
    {
      int size = 0;
      foreach (byte b in source)
      {
        if ((b == 0x7D)||(b == 0x7E))
        {
          size += 2;
        }
        else
        {
          size++;
        }
      }

      byte[] result = new byte[size];
      int i = 0;
      foreach (byte b in source)
      {
        if (b == 0x7D)
        {
          result[i] = 0x7D;
          i++;
          result[i] = 0x5D;
        }
        else if (b == 0x7E)
        {
          result[i] = 0x7D;
          i++;
          result[i] = 0x5E;
        }
        else
        {
          result[i] = b;
        }
        i++;
      }
      return result;
    }

    /// <summary>
    /// Feeds one byte into a running CRC, least significant bit first. For each of the 8 bits, if
    /// the bit differs from the low bit of the sum, the sum is shifted right and XORed with
    /// CommCrcPattern; otherwise it is only shifted. To chain calls, pass each result back in as
    /// CRCSum.
    /// </summary>
    internal static int CalculateCRC(int CRCSum, byte val)
    {
      for (int position = 0; position < 8; position++)
      {
        if (((val ^ CRCSum) & 0x0001) > 0)
        {
          CRCSum >>= 1;
          CRCSum ^= CommCrcPattern;
        }
        else
        {
          CRCSum >>= 1;
        }
        val >>= 1;
      }
      return CRCSum;
    }

    /// <summary>
    /// Starts from 0 and folds the bytes in order; null and empty arrays both return 0.
    /// </summary>
    internal static int CalculateCRC(byte[] array)
    {
      if (array == null)
      {
        return 0;
      }
      int CRCSum = 0;
      foreach (byte val in array)
      {
        CRCSum = CalculateCRC(CRCSum, val);
      }
      return CRCSum;
    }

    /// <summary>
    /// Puts the tens digit in the high nibble and the units digit in the low nibble: 47 becomes
    /// 0x47. Values above 99 return 0xFF.
    /// </summary>
    internal static byte Dec2BCD(int dec)
    {
      if (dec > 99)
      {
        return 0xFF;
      }
      return Convert.ToByte((dec % 10) + ((dec / 10 % 10) << 4));
    }

    /// <summary>
    /// Nibbles above 9 are not checked, so 0xFF gives 15 + 15 * 10 = 165.
    /// </summary>
    internal static int BCD2Dec(byte bcd)
    {
      return (bcd & 0x0F) + ((bcd >> 4) & 0x0F) * 10;
    }

    /// <summary>
    /// Two null arrays are equal, and a null array never equals a non-null one. Otherwise the
    /// lengths and then every byte must match.
    /// </summary>
    internal static bool ArrayHaveSameContent(byte[] array1, byte[] array2)
    {
      if (array1 == null)
      {
        return (array2 == null);
      }
      if (array2 == null)
      {
        return (array1 == null);
      }
      if (array1.Length != array2.Length)
      {
        return false;
      }
      for (int i = 0; i < array1.Length; i++)
      {
        if (array1[i] != array2[i])
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Strips only trailing '\0' and space characters, such as the padding the fixed-length writers
    /// add; leading ones stay.
    /// </summary>
    public static string TrimString(string val)
    {
      char[] trimChars = { '\0', ' ' };
      return val.TrimEnd(trimChars);
    }
  }
}

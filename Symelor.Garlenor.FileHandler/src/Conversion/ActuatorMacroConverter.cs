/*
 * Translates actuator macros, each a name plus a Base64 payload, to and from typed special-tag
 * blocks. Every payload starts with a one-byte MacroType, followed by fields that depend on that
 * type and a trailing four-byte CRC-32 over all preceding bytes. ToActuatorSpecialTags decodes
 * each payload, switches on its first byte and verifies the checksum through CheckCrc. ToMacros
 * builds buffers in the same layouts and lets ToCrc append the checksum, so both directions must
 * keep the same field order.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.FileHandler.Conversion
{
  public static class ActuatorMacroConverter
  {
    /// <summary>
    /// First byte of every macro payload; these numeric values are the stored encoding.
    /// </summary>
    private enum MacroType : byte
    {
      Undefined = 0,
      ApplicationData = 1,
      FabricationData = 2,
      ApplicationByte = 3
    }

    #region public static methods

    public static ActuatorSpecialTags ToActuatorSpecialTags(IList<ActuatorMacro> macros)
    {
      ActuatorSpecialTags result = new ActuatorSpecialTags();

      foreach (var macro in macros)
      {
        // Malformed Base64 throws FormatException, and an empty payload fails on the type-byte
        // read below.
        var data = Convert.FromBase64String(macro.Data);
        Int32 offset = 0;
        var macroType = (MacroType)data[offset++];

        switch (macroType)
        {
          // Layout: type (1), database id (1), offset (4, little-endian), payload, CRC (4).
          case MacroType.ApplicationData:
            ActuatorApplicationBlock ad = new ActuatorApplicationBlock(); // Data[offset] (0x01)
            ad.Name = macro.Name;
            ad.DatabaseId = data[offset++]; // Data[offset] (0x02)
            ad.Offset = data.ToUInt32LittleEndian(ref offset); // Data[offset] (0x03)
            // The payload is whatever lies between the six header bytes and the four CRC bytes,
            // e.g. a 16-byte buffer gives 16 - 6 - 4 = 6 payload bytes; a buffer under 10 bytes
            // gives a negative value and Convert.ToUInt16 throws OverflowException.
            UInt16 applicationDataLength = System.Convert.ToUInt16(data.Length - (sizeof(Byte) + sizeof(Byte) + sizeof(UInt32)) - sizeof(UInt32));
            ad.Data = data.ToByteArray(ref offset, applicationDataLength); // Data[offset] (0x07)
            CheckCrc(macro, data, ref offset);
            result.ApplicationData.Add(ad);
            break;

          // Layout: type (1), one-byte offset (1), payload, CRC (4); a 10-byte buffer yields 10 -
          // 1 - 1 - 4 = 4 payload bytes.
          case MacroType.FabricationData:
            ActuatorFabricationBlock fd = new ActuatorFabricationBlock(); // Data[offset] (0x01)
            fd.Name = macro.Name;
            fd.Offset = data[offset++]; // Data[offset] (0x02)
            UInt16 fabricationDataLength = System.Convert.ToUInt16(data.Length - sizeof(Byte) - sizeof(Byte) - sizeof(UInt32));
            fd.Data = data.ToByteArray(ref offset, fabricationDataLength); // Data[offset] (0x04)
            CheckCrc(macro, data, ref offset);
            result.FabricationData.Add(fd);
            break;

          // Fixed 12-byte layout: type, database id, four-byte little-endian offset, bit mask,
          // data byte, then the CRC starting at byte 8.
          case MacroType.ApplicationByte:
            ActuatorApplicationByte ab = new ActuatorApplicationByte(); // Data[offset] (0x01)
            ab.Name = macro.Name;
            ab.DatabaseId = data[offset++]; // Data[offset] (0x02)
            ab.Offset = data.ToUInt32LittleEndian(ref offset); // Data[offset] (0x03)
            ab.BitMask = data[offset++]; // Data[offset] (0x07)
            ab.Data = data[offset++]; // Data[offset] (0x08)
            CheckCrc(macro, data, ref offset);
            result.ApplicationBytes.Add(ab);
            break;
        }
      }

      // A macro whose type byte is Undefined or not listed falls through the switch and adds
      // nothing, so the totals come up short and the whole list is rejected.
      if((result.ApplicationBytes.Count + result.ApplicationData.Count + result.FabricationData.Count) < macros.Count)
      {
        throw new Exception("Macro list corrupt!");
      }

      return result;
    }

    /// <summary>
    /// Output is grouped by kind (application data, then fabrication data, then application bytes),
    /// whatever order the entries were read in.
    /// </summary>
    public static IList<ActuatorMacro> ToMacros(ActuatorSpecialTags actuatorSpecialTags)
    {
      IList<ActuatorMacro> result = new List<ActuatorMacro>();

      foreach (var ad in actuatorSpecialTags.ApplicationData)
      {
        // Size mirrors the decoder: six header bytes, the payload, then four CRC bytes, so offset
        // ends exactly at the CRC slot when ToCrc runs.
        var data = new Byte[(sizeof(Byte) + sizeof(Byte) + sizeof(UInt32) + ad.Data.Length + sizeof(UInt32))];
        Int32 offset = 0;

        data[offset++] = System.Convert.ToByte(MacroType.ApplicationData); // Data[offset] (0x01)
        data[offset++] = System.Convert.ToByte(ad.DatabaseId); // Data[offset] (0x02)
        // Written little-endian to match ToUInt32LittleEndian on decode; Convert.ToUInt32 throws
        // OverflowException for a value outside UInt32.
        System.Convert.ToUInt32(ad.Offset).ToByteArrayLittleEndian(data, ref offset); // Data[offset] (0x03)
        ad.Data.ToByteArray(data, ref offset); // Data[offset]
        ToCrc(data, ref offset);

        result.Add(new ActuatorMacro(ad.Name, System.Convert.ToBase64String(data)));
      }

      foreach (var fd in actuatorSpecialTags.FabricationData)
      {
        var data = new Byte[(sizeof(Byte) + sizeof(Byte) + fd.Data.Length + sizeof(UInt32))];
        Int32 offset = 0;

        data[offset++] = System.Convert.ToByte(MacroType.FabricationData); // Data[offset] (0x01)
        data[offset++] = System.Convert.ToByte(fd.Offset); // Data[offset] (0x02)
        fd.Data.ToByteArray(data, ref offset); // Data[offset] (0x03)
        ToCrc(data, ref offset);

        result.Add(new ActuatorMacro(fd.Name, System.Convert.ToBase64String(data)));
      }

      foreach (var fd in actuatorSpecialTags.ApplicationBytes)
      {
        var data = new Byte[(sizeof(Byte) + sizeof(Byte) + sizeof(UInt32) + sizeof(Byte) + sizeof(Byte) + sizeof(UInt32))];
        Int32 offset = 0;

        data[offset++] = System.Convert.ToByte(MacroType.ApplicationByte); // Data[offset] (0x01)
        data[offset++] = System.Convert.ToByte(fd.DatabaseId); // Data[offset] (0x02)
        System.Convert.ToUInt32(fd.Offset).ToByteArrayLittleEndian(data, ref offset); // Data[offset] (0x03)
        data[offset++] = System.Convert.ToByte(fd.BitMask); // Data[offset] (0x07)
        data[offset++] = System.Convert.ToByte(fd.Data); // Data[offset] (0x08)
        ToCrc(data, ref offset);

        result.Add(new ActuatorMacro(fd.Name, System.Convert.ToBase64String(data)));
      }

      // Compares the number of input entries with the macros produced; each loop iteration above
      // adds one macro.
      if ((actuatorSpecialTags.ApplicationBytes.Count + actuatorSpecialTags.ApplicationData.Count + actuatorSpecialTags.FabricationData.Count) > result.Count)
      {
        throw new Exception("ActuatorSpecialTags corrupt!");
      }

      return result;
    }

    #endregion

    #region private static methods

    /// <summary>
    /// Reads the stored CRC at dataIndex and recomputes CRC-32 over the first data.Length - 4
    /// bytes; these match up only when the caller's fields end four bytes before the end. A
    /// mismatch throws ArgumentException naming the macro and both values.
    /// </summary>
    private static void CheckCrc(ActuatorMacro macro, Byte[] data, ref Int32 dataIndex)
    {
      var expectedCrc = data.ToByteArray(ref dataIndex, sizeof(UInt32));

      Int32 offset = 0;
      Int32 length = data.Length - sizeof(UInt32);

      var actualCrc = Crc.GetCrc32(data.ToByteArray(ref offset, length));

      if (!expectedCrc.IsEqual(actualCrc))
      {
        throw new ArgumentException(string.Concat("Macro '", macro.Name, "' has invalid CRC ", expectedCrc.ToHexStringDebugBigEndian(), ". Expected CRC ", actualCrc.ToHexStringDebugBigEndian()), "macros");
      }
    }

    /// <summary>
    /// Computes CRC-32 over all but the last four bytes and writes it at dataIndex, which callers
    /// leave at data.Length - 4.
    /// </summary>
    private static void ToCrc(Byte[] data, ref Int32 dataIndex)
    {
      var offset = 0;
      var length = data.Length - sizeof(UInt32);

      var crc = Crc.GetCrc32(data.ToByteArray(ref offset, length));
      crc.ToByteArray(data, ref dataIndex);
    }
    #endregion
  }
}

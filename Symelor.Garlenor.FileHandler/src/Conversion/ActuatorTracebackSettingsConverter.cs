/*
 * Reads and writes the ACT_TRACEBACK container, whose TRACEBACK_FLAGS sub-tag maps to the file's
 * TracebackFlags. ToObject goes through the container's sub-blocks and hands any it does not
 * recognise to ExtensionTagsConverter, so they are kept as extension tags. ToBlock rebuilds the
 * container under the file root. SequenceIndex 2 sets its place when converters are sorted with
 * ConverterComparer.
 */
using System;
using System.Reflection;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
  internal class ActuatorTracebackSettingsConverter : IConverter<ActuatorFile>
  {
    #region const

    private const Int32 EntryDataLength = 17;

    #endregion

    #region data types

    [Flags]
    private enum AdditionalEventInfo : byte
    {
      IsBatteryLow = 0x20,
      HasClockError = 0x40,
      IsBoltOpen = 0x80
    }

    #endregion

    public String TagIdentifier
    {
      get
      {
        return "ACT_TRACEBACK";
      }
    }

    public Int32 SequenceIndex
    {
      get
      {
        return 2;
      }
    }

    public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
    {
      if (Logger.IsOn)
        Logger.Log(MethodBase.GetCurrentMethod());

      ValidationResult.EnsureNotNull(ref validationResult);

      // Cleared before the tag check, so a file without this container ends up with no flags
      // rather than leftover ones.
      actuatorFile.TracebackFlags = null;

      if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
        return;

      foreach (Block iSubBlock in block.SubBlocks)
      {
        // Each sub-block is handled on its own: a failure, such as an empty TRACEBACK_FLAGS
        // payload, is logged and the remaining sub-blocks are still read.
        try
        {
          Byte[] blockData = iSubBlock.Data;

          switch (iSubBlock.TagIdentifier)
          {
            case "TRACEBACK_FLAGS":
              // Only the first byte is read; ToBlock writes two little-endian bytes, so this is
              // the low byte.
              actuatorFile.TracebackFlags = (TracebackFlags) iSubBlock.Data[0];
              break;

            default:
              ExtensionTagsConverter.Convert(iSubBlock, actuatorFile, ref validationResult);
              break;
          }
        }
        catch (Exception ex)
        {
          if (Logger.IsOn)
            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, $"A tag could not be deserialized. Tag: {iSubBlock.TagIdentifier}; Exception: {ex}");
        }
      } // foreach
    }

    public void ToBlock(ActuatorFile actuatorFile, Block block)
    {
      // The container is attached to the file root from block.SymelorFile rather than to block,
      // and is added even when there are no flags to write.
      var symelorFile = block.SymelorFile;

      Block tracebackSettingsBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
      symelorFile.AddSubBlock(tracebackSettingsBlock);

      if (actuatorFile.TracebackFlags.HasValue)
      {
        tracebackSettingsBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "TRACEBACK_FLAGS", Convert.ToUInt16(actuatorFile.TracebackFlags.Value).ToByteArrayLittleEndian()));
      }

    }
  }
}

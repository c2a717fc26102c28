/*
 * Acts as the catch-all converter: on read it captures blocks as path-addressed ExtensionTags, and
 * on write it rebuilds those paths as blocks. Convert walks a block tree recursively, and other
 * converters also call it for sub-tags they do not recognise. With SequenceIndex 91 it sorts after
 * lower-indexed converters such as the traceback one.
 */
using System;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
  internal class ExtensionTagsConverter : IConverter<ActuatorFile>
  {
    #region IConverter<ActuatorFile> Members

    public String TagIdentifier
    {
      get
      {
        return Tag.CatchAllIdentifier;
      }
    }

    public Int32 SequenceIndex
    {
      get
      {
        return 91;
      }
    }

    public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
    {
      if (Logger.IsOn)
        Logger.Log(MethodBase.GetCurrentMethod());

      Convert(block, actuatorFile, ref validationResult);
    }

    internal static void Convert(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
    {
      ValidationResult.EnsureNotNull(ref validationResult);

      var blockData = block.Data;

      // A block is recorded when it has data or is a leaf; a container without data is not
      // recorded itself, but its children are still visited below.
      if (blockData != null || block.IsLeaf)
      {
        var extensionTag = new ExtensionTag();
        // The full TagPath is stored so ToBlock can rebuild the same nesting starting from the
        // file root.
        extensionTag.Path = block.TagPath;
        extensionTag.Data = blockData;

        if (actuatorFile.ExtensionTags == null)
          actuatorFile.ExtensionTags = new System.Collections.Generic.List<ExtensionTag>();

        actuatorFile.ExtensionTags.Add(extensionTag);
      }

      if (block.SubBlocks != null)
        foreach (var subBlock in block.SubBlocks)
          Convert(subBlock, actuatorFile, ref validationResult);
    }

    public void ToBlock(ActuatorFile actuatorFile, Block block)
    {
      var extensionTags = actuatorFile.ExtensionTags;

      if (extensionTags == null || extensionTags.Count == 0)
        return;

      var symelorFile = block.SymelorFile;

      foreach (var extensionTag in extensionTags)
      {
        // Walks the path from the file root; e.g. for path A\B\C where the root already has A but
        // not B, A is reused and B and C are created with the parent's TagInfo.
        Block lastBlock = symelorFile;
        var path = extensionTag.Path;
        for (Int32 index = 0; index < path.Length; index++)
        {
          var pathValue = path[index];
          var subBlocks = lastBlock.SubBlocks;
          Block newBlock = null;
          if (subBlocks != null)
          {
            // Intermediate levels reuse the first matching child, so several tags can share a
            // common parent.
            if (index < path.Length - 1)
              newBlock = subBlocks.FirstOrDefault(iSubBlock => iSubBlock.TagValue == pathValue); // check if a block already exists 
            else
            {
              var existingBlocks = subBlocks.Where(iSubBlock => iSubBlock.TagValue == pathValue);
              if (existingBlocks.Count() > 0)
              {
                newBlock = existingBlocks.First();
                // At the last level only the first match is kept and later duplicates are removed
                // from the parent, so exactly one block receives the data.
                var alreadyExistingBlocks = existingBlocks.Skip(1);

                subBlocks = subBlocks.Except(alreadyExistingBlocks).ToList();
                lastBlock.SubBlocks = subBlocks;
              }
            }
          }

          if (newBlock == null)
          {
            newBlock = new Block(lastBlock.TagInfo);
            newBlock.TagValue = pathValue;
            lastBlock.AddSubBlock(newBlock);
          }

          lastBlock = newBlock;
        }

        // Overwrites any data the reused block already had, so a later tag with the same path
        // wins.
        lastBlock.Data = extensionTag.Data;
      }

    }

    #endregion
  }
}

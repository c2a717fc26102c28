/*
 * Converts a LegicCardConfiguration's header (name, version and modification time) to and from a
 * HEADER block whose sub-blocks hold big-endian data. ToObject copies a HEADER block's children
 * into an existing configuration. ToBlock builds a new HEADER block with the same children and
 * attaches it to the file that owns the passed block.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using static Symelor.Garlenor.DTO.Validation.ValidationResult;

namespace Symelor.Garlenor.FileHandler.ConversionCardConfiguration
{
    #region LegicCardConfigurationHeaderConverter

    internal class LegicCardConfigurationHeaderConverter : IConverter<LegicCardConfiguration>
    {
        #region IConverter<LegicCardConfiguration> Members

        /// <summary>
        /// ToObject uses this to pick the block it handles, and ToBlock uses it to name the header
        /// it creates, so both directions agree on the tag.
        /// </summary>
        public string TagIdentifier
        {
            get { return "HEADER"; }
        }

        public int SequenceIndex
        {
            get { return 0; }
        }

        public void ToObject(Block block, LegicCardConfiguration cardConfig, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // This runs before the tag check, so it takes effect even for blocks this converter
            // ignores.
            EnsureNotNull(ref validationResult);

            // Leaf blocks and blocks with any other tag return without touching the configuration.
            if ((block.IsLeaf) || (block.TagIdentifier != TagIdentifier))
                return;

            foreach (Block subBlock in block.SubBlocks)
            {
                byte[] data = subBlock.Data;

                // Sub-blocks with unknown tags are skipped, and a tag that is absent leaves its
                // property at the value it already had.
                switch (subBlock.TagIdentifier)
                {
                    case "CONFIGURATION_NAME" : cardConfig.Name = (data == null) ? null : data.ToUnicodeStringBigEndian();  break;
                    case "VERSION"            : cardConfig.Version = subBlock.Data.ToUInt32BigEndian();                   break;
                    // Ticks are stored as an unsigned 64-bit value. Every DateTime has
                    // non-negative ticks, so casting back to long restores them, but the rebuilt
                    // DateTime has Kind Unspecified.
                    case "MODIFIED"           : cardConfig.Modified = new DateTime((long)subBlock.Data.ToUInt64BigEndian());       break;
                    default: break;
                }
            }
        }

        public void ToBlock(LegicCardConfiguration cardConfig, Block block)
        {
            if(cardConfig == null) return;
            SymelorFile symelorFile = block.SymelorFile;

            Block headerBlock = new Block(TagInfo.InstanceLegicCardConfiguration, TagIdentifier);
            // The header is added to the file that owns the passed block, not under the block
            // itself.
            symelorFile.AddSubBlock(headerBlock);

            Block block2;

            // A null name writes no name sub-block, so reading the file back leaves Name as it
            // was.
            if (cardConfig.Name != null)
            {
                block2 = new Block(TagInfo.InstanceLegicCardConfiguration);
                block2.TagValue = TagInfo.InstanceLegicCardConfiguration["CONFIGURATION_NAME"].TagValue;
                block2.Data = cardConfig.Name.ToUnicodeByteArrayBigEndian();
                headerBlock.AddSubBlock(block2);
            }

            block2 = new Block(TagInfo.InstanceLegicCardConfiguration);
            block2.TagValue = TagInfo.InstanceLegicCardConfiguration["VERSION"].TagValue;
            block2.Data = cardConfig.Version.ToByteArrayBigEndian();
            headerBlock.AddSubBlock(block2);

            block2 = new Block(TagInfo.InstanceLegicCardConfiguration);
            block2.TagValue = TagInfo.InstanceLegicCardConfiguration["MODIFIED"].TagValue;
            block2.Data = ((ulong) cardConfig.Modified.Ticks).ToByteArrayBigEndian();
            headerBlock.AddSubBlock(block2);
        }
        #endregion
    }
    #endregion
}

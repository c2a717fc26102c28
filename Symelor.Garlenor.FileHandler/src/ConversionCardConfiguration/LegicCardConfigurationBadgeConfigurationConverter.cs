/*
 * Converts the badge configurations of a LEGIC card configuration between the object model and the
 * tagged block tree, in both directions. ToObject walks the children of a BADGE_CONFIGURATION
 * block in order. It opens a badge at a NAME tag or at a REFERENCE tag, and fills that badge's
 * segment list from the ORDER and ID pairs nested inside the REFERENCE tag. ToBlock writes the
 * same shape back: one BADGE_CONFIGURATION block on the owning file, then for each badge an
 * optional NAME child and a REFERENCE child holding an ORDER leaf and an ID leaf per segment. The
 * local badgeConfig carries the current badge across loop passes, so the order of sibling tags
 * decides which badge a reference joins.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Symelor.Garlenor.FileHandler.ConversionCardConfiguration
{
    internal class LegicCardConfigurationBadgeConfigurationConverter : IConverter<LegicCardConfiguration>
    {
        public string TagIdentifier
        {
            get { return "BADGE_CONFIGURATION"; }
        }

        public int SequenceIndex
        {
            get { return 0; }
        }

        public void ToObject(Block block, LegicCardConfiguration cardConfig, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            ValidationResult.EnsureNotNull(ref validationResult);
            // Only a non-leaf block tagged BADGE_CONFIGURATION is read; any other block returns at
            // once and leaves cardConfig unchanged.
            if (block.IsLeaf
                || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            // Holds the badge that later REFERENCE tags attach to; it stays null until the first
            // NAME or REFERENCE tag is seen.
            LegicBadgeConfiguration badgeConfig = null;
            // If there is a single badge configuration tag a list of badge configurations needs to be created
            if (block.SubBlocks.Count > 0 && cardConfig.BadgeConfigurations == null)
            {
                // An existing list is kept, so badges read here are appended after any already
                // present; with no sub-blocks, a null list stays null.
                cardConfig.BadgeConfigurations = new List<LegicBadgeConfiguration>();
            }
            foreach (Block subBlock in block.SubBlocks)
            {
                // Data may be null here; only the NAME branch checks for that.
                byte[] data = subBlock.Data;
                switch (subBlock.TagIdentifier)
                {
                    case "BADGE_CONFIGURATION_NAME":
                        // A new badge starts at each NAME tag; the REFERENCE tag that follows
                        // belongs to it. A badge without a name starts at its REFERENCE tag.
                        badgeConfig = new LegicBadgeConfiguration();
                        cardConfig.BadgeConfigurations.Add(badgeConfig);
                        // The name is decoded as big-endian Unicode; a NAME tag with null data
                        // still adds a badge, with a null Name.
                        badgeConfig.Name = data == null ? null : data.ToUnicodeStringBigEndian();
                        break;
                    case "BADGE_CONFIGURATION_REFERENCE":
                        // The badge opened by a preceding NAME is reused only while it has no
                        // segments; a second REFERENCE, or one with no NAME before it, opens a new
                        // badge. Example: NAME, REFERENCE, REFERENCE gives two badges, the second
                        // unnamed.
                        if (badgeConfig == null || badgeConfig.Segments != null)
                        {
                            badgeConfig = new LegicBadgeConfiguration();
                            cardConfig.BadgeConfigurations.Add(badgeConfig);
                        }
                        // order is reset for each REFERENCE block but carries over between pairs
                        // inside it, so an ID with no ORDER before it reuses the last order, or 0
                        // at the start.
                        uint order = 0;
                        foreach (Block refBlock in subBlock.SubBlocks)
                        {
                            switch (refBlock.TagIdentifier)
                            {
                                case "BADGE_CONFIGURATION_REFERENCED_ORDER":
                                    order = refBlock.Data.ToUInt32BigEndian();
                                    break;
                                case "BADGE_CONFIGURATION_REFERENCED_ID":
                                    uint segId = refBlock.Data.ToUInt32BigEndian();
                                    if (badgeConfig.Segments == null)
                                    {
                                        badgeConfig.Segments = new List<BaseSegmentType>();

                                    }
                                    // Insert shifts later entries back, and List.Insert throws
                                    // ArgumentOutOfRangeException when order is greater than the
                                    // current count, so orders must arrive as 0, 1, 2 or otherwise
                                    // never beyond the list length. Every referenced segment comes
                                    // back as a DataSegment carrying only its Id.
                                    badgeConfig.Segments.Insert((int)order, new DataSegment() { Id = segId });
                                    break;
                                default:
                                    //unknown tag, do nothing
                                    break;
                            }
                        }
                        break;
                    default:
                        //unknown tag, do nothing
                        break;
                }
            }
        }

        /// <summary>
        /// Writes nothing when cardConfig is null or has no badges, so an empty list does not
        /// survive a write and read. The passed block is used only to reach its SymelorFile.
        /// </summary>
        public void ToBlock(LegicCardConfiguration cardConfig, Block block)
        {
            // Null is allowed to check if there is configuration
            if (cardConfig != null
                && cardConfig.BadgeConfigurations != null
                && cardConfig.BadgeConfigurations.Count > 0)
            {
                if (cardConfig.BadgeConfigurations.Count > 0)
                {
                    // Runs before any block is built, so everything written below reflects the
                    // configuration after this call.
                    cardConfig.ReEnumerateAllFiles();
                }
                SymelorFile symelorFile = block.SymelorFile;
                // The main block is added to the file itself, not as a child of block.
                Block mainBlock = new Block(TagInfo.InstanceLegicCardConfiguration, TagIdentifier);
                symelorFile.AddSubBlock(mainBlock);

                foreach (var badgeConfig in cardConfig.BadgeConfigurations)
                {
                    Block childBlock = null;
                    // A badge with a null Name writes no NAME tag, and on reading its REFERENCE
                    // tag then opens the badge. A badge with neither a name nor segments writes
                    // nothing and does not reappear when the file is read back.
                    if (badgeConfig.Name != null)
                    {
                        childBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        childBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["BADGE_CONFIGURATION_NAME"].TagValue;
                        childBlock.Data = badgeConfig.Name.ToUnicodeByteArrayBigEndian();
                        mainBlock.AddSubBlock(childBlock);
                    }
                    if (badgeConfig.Segments != null
                        && badgeConfig.Segments.Count > 0)
                    {
                        childBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        childBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["BADGE_CONFIGURATION_REFERENCE"].TagValue;
                        mainBlock.AddSubBlock(childBlock);

                        foreach (BaseSegmentType segment in badgeConfig.Segments)
                        {
                            Block subSubBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subSubBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["BADGE_CONFIGURATION_REFERENCED_ORDER"].TagValue;
                            // The order is the index of the first segment equal to this one,
                            // written as a big-endian int that ToObject reads as a big-endian
                            // uint. For three distinct segments it is 0, 1, 2, so reading inserts
                            // each back at its original position.
                            subSubBlock.Data = badgeConfig.Segments.IndexOf(segment).ToByteArrayBigEndian();
                            childBlock.AddSubBlock(subSubBlock);

                            subSubBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subSubBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["BADGE_CONFIGURATION_REFERENCED_ID"].TagValue;
                            // Only the Id is written, so no other segment data or subtype is
                            // carried through the block tree.
                            subSubBlock.Data = segment.Id.ToByteArrayBigEndian();
                            childBlock.AddSubBlock(subSubBlock);
                        }
                    }
                }
            }            
        }
    }
}

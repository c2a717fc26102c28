/*
 * Describes a Legic card layout as a name, a version, a modification time, an ordered list of
 * segments and a list of badge configurations that reuse those segments. The static factories
 * build a default layout: they join the stamp bytes and the optional middle-level bytes into a key
 * prefix, give each of five segments that prefix plus its own final byte, and put the same five
 * instances into both the card list and one badge named Standard. ReEnumerateAllFiles renumbers
 * segment Ids by their list position, and ToString renders the whole configuration as a text
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Legic card configuration class
    /// </summary>
    [System.Serializable]
    [LegicMediaCompatible()]
    public class LegicCardConfiguration : CardConfiguration, ISymelorFileSerializable
    {
        /// <summary>
        /// ToString calls Name.ToString(), so Name must be set to a non-null value before the
        /// configuration is printed.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public uint Version { get; set; }

        /// <summary>
        /// Gets or sets the modified.
        /// </summary>
        /// <value>The modified.</value>
        public DateTime Modified { get; set; }

        /// <summary>
        /// Gets or sets the segments.
        /// </summary>
        /// <value>The segments.</value>
        public List<BaseSegmentType> Segments {
            // Order matters here: ReEnumerateAllFiles assigns Ids by position in this list, and
            // ToString prints segments in this order. ToString skips a null list, but
            // ReEnumerateAllFiles throws on one.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the badge configurations.
        /// </summary>
        /// <value>The badge configurations.</value>
        public List<LegicBadgeConfiguration> BadgeConfigurations { get; set; }

        /// <summary>
        /// Gets the default legic card configuration.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        /// <returns>LegicCardConfiguration.</returns>
        public static LegicCardConfiguration GetDefaultLegicCardConfiguration(List<byte> stamp)
        {
            // Passes a one-byte middle level of 0, so the key becomes the stamp followed by 0 and
            // middleLevelCount is 1.
            return GetDefaultLegicCardConfiguration(stamp, new List<byte>() { 0 });
        }

        /// <summary>
        /// Gets the default legic card configuration.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        /// <param name="middleLevel">The middle level.</param>
        /// <returns>LegicCardConfiguration.</returns>
        public static LegicCardConfiguration GetDefaultLegicCardConfiguration(List<byte> stamp, byte middleLevel)
        {
          // Wraps the single byte in a one-element list, so the result is the same as calling the
          // list overload with that one byte.
          return GetDefaultLegicCardConfiguration(stamp, new List<byte>() { middleLevel });
        }

        /// <summary>
        /// Gets the default legic card configuration.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        /// <param name="middleLevel">The middle level.</param>
        /// <returns>LegicCardConfiguration.</returns>
        public static LegicCardConfiguration GetDefaultLegicCardConfiguration(List<byte> stamp, List<byte> middleLevel)
        {
            // Modified takes the local time at creation, so two calls give different timestamps.
            // Version is 0 here and 3 in the V3 factory.
            var configuration = new LegicCardConfiguration()
            {
                Modified = DateTime.Now,
                Version = 0,
                Name = "Symelor Standard",
                Segments = new List<BaseSegmentType>()
            };
            // The key is the prefix shared by every segment's StampData: the stamp bytes, then the
            // middle-level bytes if there are any. A null stamp makes AddRange throw
            // ArgumentNullException.
            var key = new List<byte>();
            key.AddRange(stamp);
            int middleLevelCount = 0;
            // A null or empty middle level adds nothing and leaves middleLevelCount at 0, so the
            // key is the stamp alone.
            if (middleLevel != null &&
                middleLevel.Count > 0)
            {
                middleLevelCount = middleLevel.Count;
                key.AddRange(middleLevel);
            }

            var id = new IdentificationSegment();
            // Each segment gets its own copy of the key, so appending the suffix byte here does
            // not change key or the stamps of the other segments.
            id.StampData = new List<byte>(key);
            id.StampData.Add(0);

            configuration.Segments.Add(id);

            var cl = new CardLinkSegment();
            cl.StampData = new List<byte>(key);
            cl.StampData.Add(32);
            // cl.StampData holds the stamp, the middle level and one suffix byte, so subtracting
            // middleLevelCount + 1 leaves exactly the stamp length. Example: a 3-byte stamp with
            // middle level {0} gives a count of 3 + 1 + 1 = 5, and 5 - (1 + 1) = 3.
            cl.WriteReadProtectionKeyLength = (UInt16)(cl.StampData.Count - (middleLevelCount + 1));

            configuration.Segments.Add(cl);

            var asc = new ActuatorStatusSegment();
            asc.StampData = new List<byte>(key);
            asc.StampData.Add(1);

            configuration.Segments.Add(asc);

            var ts = new TracebackSegment();
            ts.StampData = new List<byte>(key);
            ts.StampData.Add(2);

            configuration.Segments.Add(ts);

            var fs = new FreeSelectionSegment();
            fs.StampData = new List<byte>(key);
            fs.StampData.Add(0x30);

            configuration.Segments.Add(fs);

            // The badge list is created fresh and ends up with exactly one entry.
            configuration.BadgeConfigurations = new List<LegicBadgeConfiguration>();

            var lbc = new LegicBadgeConfiguration();
            lbc.Name = "Standard";
            lbc.Segments = new List<BaseSegmentType>();
            // These are the same object references as in configuration.Segments, not copies.
            // Editing a segment through either list affects both, and Ids set by
            // ReEnumerateAllFiles are also visible from the badge.
            lbc.Segments.Add(id);
            lbc.Segments.Add(cl);
            lbc.Segments.Add(asc);
            lbc.Segments.Add(ts);
            lbc.Segments.Add(fs);
            configuration.BadgeConfigurations.Add(lbc);

            return configuration;
        }

        /// <summary>
        /// Gets the default legic card configuration V3.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        /// <param name="middleLevel">The middle level.</param>
        /// <returns>LegicCardConfiguration.</returns>
        public static LegicCardConfiguration GetDefaultLegicCardConfigurationV3(List<byte> stamp, List<byte> middleLevel)
        {
            // Follows the same steps as the list overload of GetDefaultLegicCardConfiguration. The
            // difference is that each segment is built with a constructor that takes a numeric
            // argument and SegmentEncryption.Aes. The suffix bytes, the key rule and the shared
            // badge instances are unchanged.
            var configuration = new LegicCardConfiguration()
            {
                Modified = DateTime.Now,
                Version = 3,
                Name = "KSAD LEA V3",
                Segments = new List<BaseSegmentType>()
            };

            // A null or empty middle level leaves the key as the stamp alone, and a null stamp
            // throws, just as in the default factory.
            var key = new List<byte>();
            key.AddRange(stamp);
            int middleLevelCount = 0;
            if (middleLevel != null &&
                middleLevel.Count > 0)
            {
                middleLevelCount = middleLevel.Count;
                key.AddRange(middleLevel);
            }

            var id = new IdentificationSegment(0x30, SegmentEncryption.Aes);
            id.StampData = new List<byte>(key);
            id.StampData.Add(0);
            configuration.Segments.Add(id);


            var cl = new CardLinkSegment(0xC0, SegmentEncryption.Aes);
            cl.StampData = new List<byte>(key);
            cl.StampData.Add(32);
            // As in the default factory, this evaluates to the byte count of the stamp.
            cl.WriteReadProtectionKeyLength = (UInt16)(cl.StampData.Count - (middleLevelCount + 1));
            configuration.Segments.Add(cl);

            var asc = new ActuatorStatusSegment(0x80, SegmentEncryption.Aes);
            asc.StampData = new List<byte>(key);
            asc.StampData.Add(1);
            configuration.Segments.Add(asc);

            var ts = new TracebackSegment(0x01F0, SegmentEncryption.Aes);
            ts.StampData = new List<byte>(key);
            ts.StampData.Add(2);
            configuration.Segments.Add(ts);

            var fs = new FreeSelectionSegment(0x30, SegmentEncryption.Aes);
            fs.StampData = new List<byte>(key);
            fs.StampData.Add(0x30);
            configuration.Segments.Add(fs);

            configuration.BadgeConfigurations = new List<LegicBadgeConfiguration>();

            // The badge shares the five segment instances with the card list rather than holding
            // copies.
            var lbc = new LegicBadgeConfiguration();
            lbc.Name = "Standard";
            lbc.Segments = new List<BaseSegmentType>();

            lbc.Segments.Add(id);
            lbc.Segments.Add(cl);
            lbc.Segments.Add(asc);
            lbc.Segments.Add(ts);
            lbc.Segments.Add(fs);
            configuration.BadgeConfigurations.Add(lbc);

            return configuration;
        }

        /// <summary>
        /// Reassigns the ID of all files so it's a sequencial assignment starting from zero.
        /// </summary>
        public void ReEnumerateAllFiles()
        {
            // Ids follow list order: the first segment gets 0 and the third gets 2. If the same
            // instance appears twice in the list, it keeps the last Id it was given. In the
            // default unchecked context the UInt16 wraps back to 0 after 65535. A null Segments
            // throws NullReferenceException in the foreach.
            UInt16 id = 0;
            foreach (BaseSegmentType file in Segments)
            {
                file.Id = id;
                id++;
            }
        }

        /// <summary>
        /// Builds a multi-line report. It starts with a header showing Name and Version. If
        /// Segments is non-null, it then lists each segment's type name and hex StampData, with
        /// extra lines for SubDividedSegment parts and CustomIdentificationSegment index lists.
        /// Last, it lists each badge with its segments. Name, each badge Name, and the StampData of
        /// every printed segment must be non-null, or the call throws.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("-----------------------------------");
            sb.AppendLine("- CONFIGURATION -");
            sb.AppendLine("-----------------------------------");
            sb.Append("Name: ");
            sb.AppendLine(Name.ToString());
            sb.Append("Version: ");
            sb.AppendLine(Version.ToString());
            sb.AppendLine();
            if (this.Segments != null)
            {
                sb.AppendLine("Defined Segments:");
                sb.AppendLine("-------------------------");
                foreach (BaseSegmentType file in this.Segments)
                {
                    sb.Append(file.GetType().Name);
                    // StampData is copied into an array and formatted by the
                    // ToHexStringDebugBigEndian extension.
                    sb.Append("   (" + file.StampData.ToArray().ToHexStringDebugBigEndian() + ")");
                    sb.AppendLine();
                    // SubDividedSegment is tested first, so a segment that matched both types
                    // would print only its parts.
                    if (file is SubDividedSegment)
                    {
                        // Each part prints its SegmentType name, Offset and Length on a line of
                        // its own.
                        foreach (var part in (file as SubDividedSegment).SegmentParts)
                        {
                            sb.Append("---> " + part.SegmentType.Name);
                            sb.Append("   (Offset: " + part.Offset);
                            sb.Append(" | Length: " + part.Length + ")");
                            sb.AppendLine();
                        }
                    }
                    else if (file is CustomIdentificationSegment)
                    {
                        // Each of the four index lists is printed only when it is non-null. An
                        // empty non-null list still prints its label followed by a blank entry.
                        if ((file as CustomIdentificationSegment).CidIndexes != null)
                        {
                            sb.Append("---> CidIndexes: ");
                            foreach (var index in (file as CustomIdentificationSegment).CidIndexes)
                            {
                                // The separator is left off for any element that is equal (by ==)
                                // to the last element of the list. For example, the entries (0, 4)
                                // and (4, 2) print as "0 | Length: 4, 4 | Length: 2".
                                if ((file as CustomIdentificationSegment).CidIndexes[(file as CustomIdentificationSegment).CidIndexes.Count - 1] == index)
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length);
                                }
                                else
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length + ", ");
                                }
                            }

                            sb.AppendLine();
                            sb.AppendLine("---> CidEncoding: " + (file as CustomIdentificationSegment).CidEncoding);
                        }

                        if ((file as CustomIdentificationSegment).CustomerNumberIndexes != null)
                        {
                            sb.Append("---> CustomerNumberIndexes: ");
                            foreach (var index in (file as CustomIdentificationSegment).CustomerNumberIndexes)
                            {
                                if ((file as CustomIdentificationSegment).CustomerNumberIndexes[(file as CustomIdentificationSegment).CustomerNumberIndexes.Count - 1] == index)
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length);
                                }
                                else
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length + ", ");
                                }
                            }

                            sb.AppendLine();
                            sb.AppendLine("---> CustomerNumberEncoding: " + (file as CustomIdentificationSegment).CustomerNumberEncoding);
                        }

                        if ((file as CustomIdentificationSegment).PinIndexes != null)
                        {
                            sb.Append("---> PinIndexes: ");
                            foreach (var index in (file as CustomIdentificationSegment).PinIndexes)
                            {
                                if ((file as CustomIdentificationSegment).PinIndexes[(file as CustomIdentificationSegment).PinIndexes.Count - 1] == index)
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length);
                                }
                                else
                                {
                                    sb.Append(index.Start + " | Length: " + index.Length + ", ");
                                }
                            }

                            sb.AppendLine();
                            sb.AppendLine("---> PinEncoding: " + (file as CustomIdentificationSegment).PinEncoding);
                        }

                        if ((file as CustomIdentificationSegment).CustomInformationIndexes != null)
                        {
                            sb.Append("---> CustomInformationIndexes: ");
                            foreach (var index in (file as CustomIdentificationSegment).CustomInformationIndexes)
                            {
                                if ((file as CustomIdentificationSegment).CustomInformationIndexes[(file as CustomIdentificationSegment).CustomInformationIndexes.Count - 1] == index)
                                {
                                    // These entries are appended in their own string form, with no
                                    // Start/Length split and no encoding line after them.
                                    sb.Append(index);
                                }
                                else
                                {
                                    sb.Append(index + ", ");
                                }
                            }

                            sb.AppendLine();
                        }
                    }
                }
            }

            // Badge segments print only their type name and stamp, without the part or index
            // details shown above.
            if (this.BadgeConfigurations != null)
            {
                sb.AppendLine();
                sb.AppendLine("Badge Configurations:");
                sb.AppendLine("------------------------------");
                foreach (LegicBadgeConfiguration badgeConfiguration in this.BadgeConfigurations)
                {
                    sb.Append("Name: ");
                    sb.AppendLine(badgeConfiguration.Name.ToString());
                    // A badge with null Segments still prints its name but skips the segment
                    // block.
                    if (badgeConfiguration.Segments != null)
                    {
                        sb.AppendLine();
                        sb.AppendLine("Defined Segments:");
                        sb.AppendLine("--------------------------");
                        foreach (BaseSegmentType file in badgeConfiguration.Segments)
                        {
                            sb.Append(file.GetType().Name);
                            sb.Append("   (" + file.StampData.ToArray().ToHexStringDebugBigEndian() + ")");
                            sb.AppendLine();
                        }

                        sb.AppendLine("--------------------------");
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }
    }
}

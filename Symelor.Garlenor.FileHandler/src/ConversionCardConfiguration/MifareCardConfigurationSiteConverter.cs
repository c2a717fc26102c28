/*
 * Translates a card configuration's site configurations between object form and a tree of tagged
 * Block nodes, in both directions. ToObject takes one "SITE" block, creates a SiteConfiguration,
 * attaches it to the card configuration and routes each sub-block by its tag string to a property
 * or to the private To...Object helpers. ToBlock walks every site configuration and builds one
 * "SITE" block under the target's SymelorFile, using the Create...Block helpers for files, foreign
 * applications and badges. Badge blocks refer to files and foreign applications by Id, so they are
 * written after those blocks and must be read after them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.CommonFiles;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;
using System;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;

namespace Symelor.Garlenor.FileHandler.ConversionCardConfiguration
{
    /// <summary>
    /// The Site converter.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208", Justification = "No useful object ctor available in derived class."),
     SuppressMessage(
            "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Due to size..."),
     SuppressMessage(
            "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not exceeding.")]
    internal class MifareCardConfigurationSiteConverter : IConverter<MifareCardConfiguration>
    {
        /// <summary>
        /// The tag identifier.
        /// </summary>
        public string TagIdentifier
        {
            // ToObject compares each incoming block's tag with this string, and ToBlock looks up
            // the same "SITE" key in the tag table, so both directions agree on which tag marks a
            // site block.
            get
            {
                return "SITE";
            }
        }

        /// <summary>
        /// The sequence index.
        /// </summary>
        public int SequenceIndex
        {
            // Constant value reported through the converter interface; nothing in this class reads
            // it, so its meaning comes from the code that orders converters.
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Converting a <see cref="Block"/> object into a MifareCardConfiguration object.
        /// </summary>
        /// <param name="block">The block object to be converted.</param>
        /// <param name="cardConfig">
        /// The target MifareCardConfiguration object.
        /// </param>
        /// <param name="validationResult">
        /// The validation result that gets extended if errors can't be corrected.
        /// </param>
        public void ToObject(Block block, MifareCardConfiguration cardConfig, ref ValidationResult validationResult)
        {
            // The method is logged only when the logger is switched on, so the MethodBase
            // reflection call costs nothing otherwise.
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            // Runs before the tag check below, so it happens on every call, including calls with
            // blocks this converter then ignores.
            ValidationResult.EnsureNotNull(ref validationResult);

            // Only a non-leaf block tagged "SITE" is converted. A leaf block or any other tag
            // returns at once without touching cardConfig, so offering an unrelated block to this
            // converter has no effect.
            if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            // The site is added to the card configuration before its sub-blocks are read. A SITE
            // block with no sub-blocks therefore still yields an entry whose properties stay as
            // the new SiteConfiguration holds them, and every SITE block adds one more entry.
            var siteConfig = new SiteConfiguration();
            cardConfig.AddNewSiteConfiguration(siteConfig);

            // Sub-blocks are handled in stored order and tags without a case are ignored. Order
            // matters for BADGE_CONFIGURATION: its referenced ids are resolved against files and
            // foreign applications already added to siteConfig, so a badge block met before them
            // finds no match for their ids. ToBlock writes badge blocks last for this reason.
            foreach (var subBlock in block.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    // Mandatory
                    case "SITE_KEY_INDEX":
                        // Read as a 32-bit big-endian integer because ToBlock writes the key index
                        // as an int. The number is cast straight to ApplyingKeyType, so a value
                        // with no named member is kept as it is.
                        siteConfig.SiteKeyIndex = (ApplyingKeyType)subBlock.Data.ToInt32BigEndian();
                        break;

                    // Mandatory
                    case "SITE_NAME":
                        // A missing payload gives a null name. ToBlock omits the SITE_NAME block
                        // when the name is null, so a null name comes back as null after a round
                        // trip.
                        siteConfig.Name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    // Mandatory
                    case "MODIFIED":
                        // The payload is a count of seconds as an unsigned 32-bit big-endian
                        // number, the TotalSeconds that ToBlock writes, and is wrapped back into a
                        // TimeStamp here.
                        siteConfig.Modified = new TimeStamp(subBlock.Data.ToUInt32BigEndian());
                        break;

                    case "SITE_SCHEMA_VERSION":
                        // On write, the schema version decides whether the counter, expiration and
                        // maintenance key blocks exist; on read those blocks are taken whenever
                        // present, whatever this version says.
                        siteConfig.SiteSchemaVersion = subBlock.Data.ToUInt16BigEndian();
                        break;

                    // Together with CREATE_APPLICATION_EXPIRATION and SITE_MAINTENANCEKEY this is
                    // written only for schema versions above 2, so a site stored with version 2 or
                    // lower lacks these blocks and keeps the values the new SiteConfiguration had.
                    case "CREATE_APPLICATION_COUNTER":
                        siteConfig.CreateApplicationCounter = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "CREATE_APPLICATION_EXPIRATION":
                        siteConfig.CreateApplicationExpiration = new TimeStamp(subBlock.Data.ToUInt32BigEndian());
                        break;

                    case "SITE_MAINTENANCEKEY":
                        // A fresh list replaces any earlier key each time this tag appears. A
                        // present tag with null Data leaves an empty list rather than null, which
                        // matches ToBlock writing an empty array for a null key.
                        siteConfig.MaintenanceKey = new List<byte>();
                        if (subBlock.Data == null)
                        {
                            break;
                        }

                        siteConfig.MaintenanceKey.AddRange(subBlock.Data);
                        break;

                    // Data and record file blocks share one parser that tells them apart by the
                    // function sub-block inside, not by this outer tag; the parser builds the
                    // concrete file type from that function code.
                    case "DESFIRE_RECORD_FILE":
                    case "DESFIRE_DATA_FILE":
                        siteConfig.AddDesFireFile(ToDesFireFileObject(subBlock));
                        break;

                    // The foreign application parser fills a new object property by property, so
                    // an application block with missing sub-blocks still produces an object and is
                    // added here.
                    case "DESFIRE_FOREIGN_APPLICATION":
                        siteConfig.AddDesFireForeignApplication(ToDesFireForeignAppObject(subBlock));
                        break;
                        
                    case "CLASSIC_DATA_FILE":
                        siteConfig.AddClassicFile(ToClassicFileObject(subBlock));
                        break;

                    case "CLASSIC_FOREIGN_APPLICATION":
                        siteConfig.AddClassicForeignApplication(ToClassicForeignAppObject(subBlock));
                        break;

                    // Unlike the other cases, the badge helper receives siteConfig itself, because
                    // it looks up the referenced files and foreign applications in it instead of
                    // returning a value to add.
                    case "BADGE_CONFIGURATION":
                        ToBadgeConfigurationObject(subBlock, siteConfig);
                        break;
                }
            }
        }

        /// <summary>
        /// Converting a MifareCardConfiguration object into a <see cref="Block"/> object.
        /// </summary>
        /// <param name="cardConfig">The MifareCardConfiguration object to be converted.</param>
        /// <param name="block">The target block object.</param>
        public void ToBlock(MifareCardConfiguration cardConfig, Block block)
        {
            // A null card configuration, a null site list or an empty site list leaves the target
            // block untouched.
            if (cardConfig != null)
            {
                if (cardConfig.SiteConfigurations != null && cardConfig.SiteConfigurations.Count > 0)
                {
                    // Site blocks are attached to the block's SymelorFile rather than to block, so
                    // each site becomes a direct sub-block of that file, one per site
                    // configuration.
                    SymelorFile file = block.SymelorFile;

                    foreach (var siteConfig in cardConfig.SiteConfigurations)
                    {
                        // ReEnumerateAllFiles runs before any sub-block of this site is built, so
                        // the Id values later written into file and application blocks and into
                        // badge reference lists are all read after that call. Without badge
                        // serialization no Id is written at all, and the call is skipped.
                        if (cardConfig.IncludeBadgeConfigurationBySerializing)
                        {
                            siteConfig.ReEnumerateAllFiles();
                        }

                        // Every block here is created with the card configuration tag table and
                        // gets its tag value by looking up the tag name in that same table; the
                        // same pattern repeats for every block this class builds.
                        var site = new Block(TagInfo.InstanceMifareCardConfiguration);

                        site.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE"].TagValue;

                        // The SubBlock will have no Data
                        file.AddSubBlock(site);

                        // O-block - site config and site name
                        var siteconfigOBlock = new Block(TagInfo.InstanceMifareCardConfiguration);
                        siteconfigOBlock.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE_KEY_INDEX"].TagValue;
                        // The key index enum goes out as a 32-bit int, the width ToObject reads
                        // back with ToInt32BigEndian before casting to ApplyingKeyType.
                        siteconfigOBlock.Data = ((int)siteConfig.SiteKeyIndex).ToByteArrayBigEndian();
                        site.AddSubBlock(siteconfigOBlock);

                        // nullable o-block
                        if (siteConfig.Name != null)
                        {
                            var siteNameOBlock = new Block(TagInfo.InstanceMifareCardConfiguration);
                            siteNameOBlock.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE_NAME"].TagValue;
                            // Encoded with the big-endian Unicode helper, the counterpart of the
                            // ToUnicodeStringBigEndian call used by ToObject.
                            siteNameOBlock.Data = siteConfig.Name.ToUnicodeByteArrayBigEndian();
                            site.AddSubBlock(siteNameOBlock);
                        }

                        // Site modified o-block
                        var siteModifiedOBlock = new Block(TagInfo.InstanceMifareCardConfiguration);
                        siteModifiedOBlock.TagValue = TagInfo.InstanceMifareCardConfiguration["MODIFIED"].TagValue;
                        // Only the TimeStamp's TotalSeconds is stored; ToObject reads it as an
                        // unsigned 32-bit value and rebuilds the TimeStamp from that count.
                        siteModifiedOBlock.Data = siteConfig.Modified.TotalSeconds.ToByteArrayBigEndian();
                        site.AddSubBlock(siteModifiedOBlock);

                        var siteSchemaVersion = new Block(TagInfo.InstanceMifareCardConfiguration);
                        siteSchemaVersion.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE_SCHEMA_VERSION"].TagValue;
                        // The schema version block is written for every site, even though only
                        // versions above 2 add the three blocks that follow.
                        siteSchemaVersion.Data = siteConfig.SiteSchemaVersion.ToByteArrayBigEndian();
                        site.AddSubBlock(siteSchemaVersion);

                        // Example: version 3 writes the counter, the expiration and the
                        // maintenance key; version 2 or lower writes none of the three, so those
                        // values are not carried in the stored site.
                        if (siteConfig.SiteSchemaVersion > 2)
                        {
                            var createAppCountOBlock = new Block(TagInfo.InstanceMifareCardConfiguration);
                            createAppCountOBlock.TagValue = TagInfo.InstanceMifareCardConfiguration["CREATE_APPLICATION_COUNTER"].TagValue;
                            createAppCountOBlock.Data = siteConfig.CreateApplicationCounter.ToByteArrayBigEndian();
                            site.AddSubBlock(createAppCountOBlock);

                            var createAppExpireOBlock = new Block(TagInfo.InstanceMifareCardConfiguration);
                            createAppExpireOBlock.TagValue = TagInfo.InstanceMifareCardConfiguration["CREATE_APPLICATION_EXPIRATION"].TagValue;
                            createAppExpireOBlock.Data = siteConfig.CreateApplicationExpiration.TotalSeconds.ToByteArrayBigEndian();
                            site.AddSubBlock(createAppExpireOBlock);

                            var siteMaintenanceKey = new Block(TagInfo.InstanceMifareCardConfiguration);
                            siteMaintenanceKey.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE_MAINTENANCEKEY"].TagValue;
                            // A null key list is written as an empty payload, which ToObject turns
                            // back into an empty list, not null.
                            siteMaintenanceKey.Data = siteConfig.MaintenanceKey != null ? siteConfig.MaintenanceKey.ToArray() : new byte[] { };
                            site.AddSubBlock(siteMaintenanceKey);
                        }

                        // Child blocks go out in a fixed order: DesFire files, DesFire foreign
                        // applications, Classic files, Classic foreign applications, then badge
                        // configurations. Badges must come last because ToObject resolves their
                        // referenced ids against files and applications it has already parsed for
                        // this site.
                        foreach (var file2 in siteConfig.DesFireFiles)
                        {
                            site.AddSubBlock(CreateDesFireFileBlock(file2, cardConfig.IncludeBadgeConfigurationBySerializing));
                        }

                        foreach (var file2 in siteConfig.DesFireForeignApplications)
                        {
                            site.AddSubBlock(CreateDesFireForeignApplicationBlock(file2, cardConfig.IncludeBadgeConfigurationBySerializing));
                        }

                        foreach (var file2 in siteConfig.ClassicFiles)
                        {
                            site.AddSubBlock(CreateClassicFileBlock(file2, cardConfig.IncludeBadgeConfigurationBySerializing));
                        }

                        foreach (var file2 in siteConfig.ClassicForeignApplications)
                        {
                            site.AddSubBlock(CreateClassicForeignApplicationBlock(file2, cardConfig.IncludeBadgeConfigurationBySerializing));
                        }

                        // Badge configurations are written only with badge serialization switched
                        // on; without it they are left out, together with the Id sub-blocks that
                        // badges use to reference files and applications.
                        if (cardConfig.IncludeBadgeConfigurationBySerializing)
                        {
                            foreach (var badgeConfig in siteConfig.BadgeConfigurations)
                            {
                                site.AddSubBlock(CreateBadgeConfigurationBlock(badgeConfig));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a DesFire File subblock from a DesFire file
        /// </summary>
        private static Block CreateDesFireFileBlock(DesFireFile desFireFile, bool includeBadgeConfiguration)
        {
            // Only DesFireDataFile and DesFireRecordFile are handled; any other DesFireFile yields
            // a block with no tag value set and no sub-blocks. The data branch is tested first, so
            // an object matching both checks takes the data layout.
            var block = new Block(TagInfo.InstanceMifareCardConfiguration);

            if (desFireFile is DesFireDataFile)
            {
                var dataFile = desFireFile as DesFireDataFile;
                block.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_FILE"].TagValue;
                var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_FILE_FUNCTION"].TagValue;
                // The function payload is two bytes, a leading zero and the function code;
                // ToDesFireFileObject reads the code from index 1. GetFileFunction returns null
                // for a file type it does not list, and that null becomes the payload.
                sub.Data = GetFileFunction(desFireFile);
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_NAME"].TagValue;
                sub.Data = desFireFile.Name.ToUnicodeByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_SIZE"].TagValue;
                sub.Data = dataFile.Size.ToByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_FILE_ID"].TagValue;
                sub.Data = desFireFile.FileId.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_APPLYING_SITEKEY"].TagValue;
                // ApplyingSiteKey is narrowed to 16 bits, matching the ToUInt16BigEndian call the
                // reader uses for this tag.
                sub.Data = ((ushort)desFireFile.ApplyingSiteKey).ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_MAINTENANCEKEY"].TagValue;
                // The file's maintenance key bytes are stored as they are, with no length prefix,
                // and the reader takes the whole payload back as the key.
                sub.Data = desFireFile.MaintenanceKey;
                block.AddSubBlock(sub);
                
                // The door group, single right and reservation right counts are written only for
                // card link files; the reader passes them on only when the function code is
                // DesFireCardLink.
                var cardLink = desFireFile as DesFireCardLinkDataFile;
                if (cardLink != null)
                {
                    sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                    sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_SIZE_DOORGROUPS"].TagValue;
                    sub.Data = cardLink.NumberOfDoorGroups.ToByteArrayBigEndian();
                    block.AddSubBlock(sub);

                    sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                    sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_SIZE_SINGLERIGHTS"].TagValue;
                    sub.Data = cardLink.NumberOfSingleRights.ToByteArrayBigEndian();
                    block.AddSubBlock(sub);
                    
                    sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                    sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_SIZE_RESERVATIONRIGHTS"].TagValue;
                    sub.Data = cardLink.NumberOfReservationRights.ToByteArrayBigEndian();
                    block.AddSubBlock(sub);
                }
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_AID"].TagValue;
                // The reader takes the AID as an unsigned 32-bit value and applies it only when it
                // is nonzero, so a zero AID leaves the parsed file's own ApplicationId in place.
                sub.Data = dataFile.ApplicationId.ToByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_APPLICATION_INDEX"].TagValue;
                sub.Data = dataFile.ApplicationIndex.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
               
                // The Id is written only when badge configurations are serialized, since badges
                // reference files by this Id; without the block, ToDesFireFileObject leaves the id
                // at 0.
                if (includeBadgeConfiguration)
                {
                   sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                   sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_DATA_ID"].TagValue;
                   sub.Data = desFireFile.Id.ToByteArrayBigEndian();
                   block.AddSubBlock(sub);
                }
            }
            else if (desFireFile is DesFireRecordFile)
            {
                var recordFile = desFireFile as DesFireRecordFile;
                // Record files carry a record size and a record count instead of a single size,
                // and never get the card link count blocks that only data files can have.
                block.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_FILE"].TagValue;
                var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_FILE_FUNCTION"].TagValue;
                sub.Data = GetFileFunction(desFireFile);
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_NAME"].TagValue;
                sub.Data = desFireFile.Name.ToUnicodeByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_SIZE"].TagValue;
                sub.Data = recordFile.RecordSize.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_NUMBER"].TagValue;
                // This record count is the value ToDesFireFileObject hands to the
                // DesFireTraceBackFile constructor when the function code is DesFireTraceBack.
                sub.Data = recordFile.NumberOfRecords.ToByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_FILE_ID"].TagValue;
                sub.Data = desFireFile.FileId.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_APPLYING_SITEKEY"].TagValue;
                sub.Data = ((ushort)desFireFile.ApplyingSiteKey).ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_MAINTENANCEKEY"].TagValue;
                sub.Data = desFireFile.MaintenanceKey;
                block.AddSubBlock(sub);
                
                // In the record layout the Id comes before the AID, while the data layout puts it
                // last; the reader collects sub-blocks into locals first, so their order inside a
                // file block does not matter.
                if (includeBadgeConfiguration)
                {
                    sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                    sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_ID"].TagValue;
                    sub.Data = desFireFile.Id.ToByteArrayBigEndian();
                    block.AddSubBlock(sub);
                }

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_AID"].TagValue;
                sub.Data = recordFile.ApplicationId.ToByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_RECORD_APPLICATION_INDEX"].TagValue;
                sub.Data = recordFile.ApplicationIndex.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            return block;
        }

        /// <summary>
        /// Creates a Classic File subblock from a Classic file
        /// </summary>
        private static Block CreateClassicFileBlock(ClassicFile classicFile, bool includeBadgeConfiguration)
        {
            // Every ClassicFile gets the same CLASSIC_DATA_FILE tag; the concrete kind is carried
            // only by the function sub-block, which GetFileFunction fills as a zero byte followed
            // by the code.
            var block = new Block(TagInfo.InstanceMifareCardConfiguration); 

            block.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_DATA_FILE"].TagValue;
            var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_FILE_FUNCTION"].TagValue;
            sub.Data = GetFileFunction(classicFile);
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_NAME"].TagValue;
            sub.Data = classicFile.Name.ToUnicodeByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_SIZE"].TagValue;
            // ToClassicFileObject reads this back as Int32 and uses it only when building a
            // ClassicCardLinkDataFile; the other Classic kinds ignore it.
            sub.Data = classicFile.Size.ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APPLYING_SITEKEY"].TagValue;
            sub.Data = ((ushort)classicFile.ApplyingSiteKey).ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_MAINTENANCEKEY"].TagValue;
            sub.Data = classicFile.MaintenanceKey;
            block.AddSubBlock(sub);

            // The three count blocks appear only for card link files, mirroring the DesFire
            // layout, and the reader applies them only for the ClassicCardLink function.
            var cardLink = classicFile as ClassicCardLinkDataFile;
            if (cardLink != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_SIZE_DOORGROUPS"].TagValue;
                sub.Data = cardLink.NumberOfDoorGroups.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
                
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_SIZE_SINGLERIGHTS"].TagValue;
                sub.Data = cardLink.NumberOfSingleRights.ToByteArrayBigEndian();
                block.AddSubBlock(sub);

                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_SIZE_RESERVATIONRIGHTS"].TagValue;
                sub.Data = cardLink.NumberOfReservationRights.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_AID"].TagValue;
            // The reader takes the Classic AID as an unsigned 16-bit value, narrower than the
            // DesFire AID, and keeps a zero AID out of the object.
            sub.Data = classicFile.ApplicationId.ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_MADLESS_BITFIELD"].TagValue;
            // GetBitFieldData prefixes the bitfield with its length byte; for a null bitfield it
            // returns null, which becomes the payload.
            sub.Data = GetBitFieldData(classicFile.MADlessBitfield);
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APPLICATION_INDEX"].TagValue;
            sub.Data = classicFile.ApplicationIndex.ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            // As for DesFire files, the Id block exists only with badge serialization, because
            // badge reference lists match files by this Id.
            if (includeBadgeConfiguration)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_ID"].TagValue;
                sub.Data = classicFile.Id.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            return block;
        }

        /// <summary>
        /// Creates a DesFire Foreign Application subblock from a DesFire foreign application
        /// </summary>
        private static Block CreateDesFireForeignApplicationBlock(DesFireForeignApplication desFireApplication, bool includeBadgeConfiguration)
        {
            // Mandatory fields are written for every application; Size, Name, CidPointers and
            // MaintenanceKey only when they hold a value, and the Id only with badge
            // serialization. On read, ToDesFireForeignAppObject assigns only the properties whose
            // blocks are present.
            var block = new Block(TagInfo.InstanceMifareCardConfiguration);

            block.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_FOREIGN_APPLICATION"].TagValue;

            var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_SITE_KEY_INDEX"].TagValue;
            sub.Data = desFireApplication.SiteKeyIndex.ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_AID"].TagValue;
            sub.Data = desFireApplication.ApplicationId.ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_APPLYING_SITEKEY"].TagValue;
            sub.Data = ((ushort)desFireApplication.ApplyingSiteKey).ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_FILE_ID"].TagValue;
            sub.Data = desFireApplication.FileId.ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            // Size is nullable: no value means no block, and on read the Size property is only
            // assigned when this block is present.
            if (desFireApplication.Size.HasValue)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_SIZE"].TagValue;
                sub.Data = desFireApplication.Size.Value.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            if (desFireApplication.Name != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_NAME"].TagValue;
                sub.Data = desFireApplication.Name.ToUnicodeByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            if (desFireApplication.CidPointers != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_CID_POINTERS"].TagValue;
                // The CID pointer bytes are stored raw; on read the block's array itself is
                // assigned to CidPointers, without a copy.
                sub.Data = desFireApplication.CidPointers;
                block.AddSubBlock(sub);
            }

            if (includeBadgeConfiguration)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_ID"].TagValue;
                sub.Data = desFireApplication.Id.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }
            
            // Null and empty keys are both left out, so after a round trip either appears as
            // whatever the new object holds. The string is encoded with ToAsciiByteArrayEven and
            // the UTF8 option and decoded by the matching ToAsciiStringEven call.
            if (!string.IsNullOrEmpty(desFireApplication.MaintenanceKey))
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_MAINTENANCEKEY"].TagValue;
                sub.Data = desFireApplication.MaintenanceKey.ToAsciiByteArrayEven(StringEncoding.UTF8);
                block.AddSubBlock(sub); 
            }

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_CID_ENCODING"].TagValue;
            // The enum is written as 16 bits. The reader maps a null CidEncoding payload to 0
            // instead of decoding it.
            sub.Data = ((ushort)desFireApplication.CidEncoding).ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_FOREIGN_APPLICATIONKEY_INDEX"].TagValue;
            sub.Data = desFireApplication.ForeignApplicationKeyIndex.ToByteArrayBigEndian();
            block.AddSubBlock(sub); 

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["DESFIRE_APP_KEY_USAGE"].TagValue;
            sub.Data = ((ushort)desFireApplication.KeyUsage).ToByteArrayBigEndian();
            block.AddSubBlock(sub); 

            return block;
        }
        
        /// <summary>
        /// Creates a Classic Foreign Application subblock from a Classic foreign application
        /// </summary>
        private static Block CreateClassicForeignApplicationBlock(ClassicForeignApplication classicApplication, bool includeBadgeConfiguration)
        {
            // Same scheme as the DesFire variant: fixed fields always, Size, Name, CidPointers,
            // MaintenanceKey and MADlessBitfield only when set, the Id only with badge
            // serialization. The foreign application key is a boolean here rather than an index.
            var block = new Block(TagInfo.InstanceMifareCardConfiguration);

            block.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_FOREIGN_APPLICATION"].TagValue;
            
            var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_SITE_KEY_INDEX"].TagValue;
            sub.Data = classicApplication.SiteKeyIndex.ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            if (classicApplication.Size.HasValue)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_SIZE"].TagValue;
                sub.Data = classicApplication.Size.Value.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            if (classicApplication.Name != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_NAME"].TagValue;
                sub.Data = classicApplication.Name.ToUnicodeByteArrayBigEndian();
                block.AddSubBlock(sub);
            }

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_AID"].TagValue;
            sub.Data = classicApplication.ApplicationId.ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            if (classicApplication.CidPointers != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_CID_POINTERS"].TagValue;
                sub.Data = classicApplication.CidPointers;
                block.AddSubBlock(sub);
            }

            if (includeBadgeConfiguration)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_ID"].TagValue;
                sub.Data = classicApplication.Id.ToByteArrayBigEndian();
                block.AddSubBlock(sub);
            }
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_APPLYING_SITEKEY"].TagValue;
            sub.Data = ((ushort)classicApplication.ApplyingSiteKey).ToByteArrayBigEndian();
            block.AddSubBlock(sub);
            
            if (!string.IsNullOrEmpty(classicApplication.MaintenanceKey))
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_MAINTENANCEKEY"].TagValue;
                sub.Data = classicApplication.MaintenanceKey.ToAsciiByteArrayEven(StringEncoding.UTF8);
                block.AddSubBlock(sub); 
            }
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_FOREIGN_APPLICATIONKEY"].TagValue;
            // The boolean is serialized into a two-byte buffer starting at offset 0 through the
            // ref index; ToClassicForeignAppObject decodes it with ToBoolean from its own index
            // starting at 0.
            int i = 0;
            var bytes = new byte[2];
            Convert.ToBoolean(classicApplication.ForeignApplicationKeyA).ToByteArray(bytes, ref i);
            sub.Data = bytes;
            block.AddSubBlock(sub); 
            
            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_CID_ENCODING"].TagValue;
            sub.Data = ((ushort)classicApplication.CidEncoding).ToByteArrayBigEndian();
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_KEY_USAGE"].TagValue;
            sub.Data = ((ushort)classicApplication.KeyUsage).ToByteArrayBigEndian();
            block.AddSubBlock(sub); 
            
            // The bitfield block is skipped when MADlessBitfield is null; on read, the five-byte
            // array is created only when this block appears, so a null bitfield stays absent on
            // both sides.
            if (classicApplication.MADlessBitfield != null)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["CLASSIC_APP_MADLESS_BITFIELD"].TagValue;
                sub.Data = GetBitFieldData(classicApplication.MADlessBitfield);
                block.AddSubBlock(sub); 
            }
            
            return block;
        }

        /// <summary>
        /// Creates a Badge Configuration subblock from a badge configuration
        /// </summary>
        private static Block CreateBadgeConfigurationBlock(BadgeConfiguration badgeConfig)
        {
            // The block holds the type, the name and, when the badge references anything, a list
            // of referenced ids.
            var block = new Block(TagInfo.InstanceMifareCardConfiguration);
            block.TagValue = TagInfo.InstanceMifareCardConfiguration["BADGE_CONFIGURATION"].TagValue;

            var sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["BADGE_CONFIGURATION_TYPE"].TagValue;
            // GetBadgeFunction returns the two bytes zero and type code, which the reader decodes
            // with ToUInt16BigEndian; a leading zero byte makes that 16-bit value equal the code
            // itself.
            sub.Data = GetBadgeFunction(badgeConfig);
            block.AddSubBlock(sub);

            sub = new Block(TagInfo.InstanceMifareCardConfiguration);
            sub.TagValue = TagInfo.InstanceMifareCardConfiguration["BADGE_CONFIGURATION_NAME"].TagValue;
            sub.Data = badgeConfig.Name.ToUnicodeByteArrayBigEndian();
            block.AddSubBlock(sub);

            var desFireBadge = badgeConfig as DesFireBadgeConfiguration;
            var classicBadge = badgeConfig as ClassicBadgeConfiguration;

            // If the configuration is neither a DesFire nor a Classic badge, count stays 0 and no
            // referenced-ids block is written; the same holds for a badge that references nothing.
            var count = 0;
            byte[] bytes = null;
            if (desFireBadge != null)
            {
                // Two bytes per id: file ids first, then foreign application ids, each written
                // big-endian at the running index. Example: file ids 1 and 4 and application id 7
                // give the six bytes 00 01 00 04 00 07.
                count = desFireBadge.DesFireFiles.Count + desFireBadge.DesFireForeignApplications.Count;
                bytes = new byte[count * sizeof(ushort)];

                var index = 0;
                foreach (var file in desFireBadge.DesFireFiles)
                {
                    file.Id.ToByteArrayBigEndian(bytes, ref index);
                }
                foreach (var foreignApp in desFireBadge.DesFireForeignApplications)
                {
                    foreignApp.Id.ToByteArrayBigEndian(bytes, ref index);
                }
            }
            else if (classicBadge != null)
            {
                count = classicBadge.ClassicFiles.Count + classicBadge.ClassicForeignApplications.Count;
                bytes = new byte[count * sizeof(ushort)];

                var index = 0;
                foreach (var file in classicBadge.ClassicFiles)
                {
                    file.Id.ToByteArrayBigEndian(bytes, ref index);
                }
                foreach (var foreignApp in classicBadge.ClassicForeignApplications)
                {
                    foreignApp.Id.ToByteArrayBigEndian(bytes, ref index);
                }
            }

            if (count > 0)
            {
                sub = new Block(TagInfo.InstanceMifareCardConfiguration);
                sub.TagValue = TagInfo.InstanceMifareCardConfiguration["BADGE_CONFIGURATION_REFERENCED_IDS"].TagValue;
                sub.Data = bytes;
                block.AddSubBlock(sub);
            }

            return block;
        }

        /// <summary>
        /// Converts a DesFireFile block to a DesFireFile object
        /// </summary>
        private static DesFireFile ToDesFireFileObject(Block desFireFileBlock)
        {
            // Collects every recognised sub-block into locals first and builds the file only after
            // the loop, because the concrete type depends on the function sub-block, which may
            // appear anywhere in the list. A repeated tag overwrites the earlier value.
            var function = DesfireDataFileFunction.Invalid;
            var name = (string)null;
            var size = 0;
            var doorGroupSize = 0;
            var singleRightsSize = 0;
            var reservationSize = 0;
            var records = 0;
            var fileId = 0;
            // Defaults used when a sub-block is absent: function Invalid makes the method return
            // null, the applying key falls back to SiteKey3, and id and aid stay 0.
            var applyingSiteKey = ApplyingKeyType.SiteKey3;
            var maintenanceKey = (byte[])null;
            var id = (ushort)0;
            var aid = 0U;

            foreach (var subBlock in desFireFileBlock.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "DESFIRE_DATA_FILE_FUNCTION":
                    case "DESFIRE_RECORD_FILE_FUNCTION":
                        // Only the second byte of the two-byte function payload carries the code,
                        // matching the zero-then-code layout GetFileFunction writes.
                        function = (DesfireDataFileFunction)subBlock.Data[1];
                        break;

                    case "DESFIRE_DATA_NAME":
                    case "DESFIRE_RECORD_NAME":
                        name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    case "DESFIRE_DATA_SIZE":
                        size = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_RECORD_NUMBER":
                        records = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_DATA_FILE_ID":
                    case "DESFIRE_RECORD_FILE_ID":
                        fileId = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_DATA_APPLYING_SITEKEY":
                    case "DESFIRE_RECORD_APPLYING_SITEKEY":
                        applyingSiteKey = (ApplyingKeyType)subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "DESFIRE_RECORD_MAINTENANCEKEY":
                    case "DESFIRE_DATA_MAINTENANCEKEY":
                        maintenanceKey = subBlock.Data;
                        break;

                    case "DESFIRE_RECORD_ID":
                    case "DESFIRE_DATA_ID":
                        id = subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "DESFIRE_DATA_SIZE_DOORGROUPS":
                        doorGroupSize = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_DATA_SIZE_SINGLERIGHTS":
                        singleRightsSize = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_DATA_SIZE_RESERVATIONRIGHTS":
                        reservationSize = subBlock.Data.ToInt32BigEndian();
                        break;
                        
                    case "DESFIRE_DATA_AID":
                    case "DESFIRE_RECORD_AID":
                        aid = subBlock.Data.ToUInt32BigEndian();
                        break;
                }
            }

            DesFireFile file = null;

            // Size is used only by the card link and biometric constructors and the record count
            // only by the trace back constructor. Any function not listed, including Invalid,
            // returns null before the common properties are set.
            switch ((DesfireDataFileFunction)function)
            {
                case DesfireDataFileFunction.DesFireIdentification:
                    file = new DesFireIdentificationFile();
                    break;

                case DesfireDataFileFunction.DesFireActuator:
                    file = new DesFireActuatorStatusFile();
                    break;

                case DesfireDataFileFunction.DesFireLockerLock:
                    file = new DesFireLockerLockFile();
                    break;

                case DesfireDataFileFunction.DesFireCardLink:
                    file = new DesFireCardLinkDataFile(size);
                    (file as DesFireCardLinkDataFile).NumberOfDoorGroups = doorGroupSize;
                    (file as DesFireCardLinkDataFile).NumberOfSingleRights = singleRightsSize;
                    (file as DesFireCardLinkDataFile).NumberOfReservationRights = reservationSize;
                    break;

                case DesfireDataFileFunction.DesFireBiometric:
                    file = new DesFireBiometricFile(size);
                    break;

                case DesfireDataFileFunction.DesFireTraceBack:
                    file = new DesFireTraceBackFile(records);
                    break;

                case DesfireDataFileFunction.DesFireBasic:
                    file = new DesFireBasicFile();
                    break;

                case DesfireDataFileFunction.DesFireFreeSelection:
                    file = new DesFireFreeSelectionFile();
                    break;

                default:
                    return null;
            }

            // A zero AID means none was read, so the file keeps the ApplicationId its constructor
            // gave it.
            if (aid != 0)
            {
                file.ApplicationId = aid;
            }
            // These common properties are set for every recognised kind, replacing constructor
            // values even when their sub-blocks were absent and the locals still hold defaults.
            file.Name = name;
            file.FileId = fileId;
            file.ApplyingSiteKey = applyingSiteKey;
            file.MaintenanceKey = maintenanceKey;
            file.Id = id;

            return file;
        }

        /// <summary>
        /// Converts a ClassicFile block to a ClassicFile object
        /// </summary>
        private static ClassicFile ToClassicFileObject(Block classicFileBlock)
        {
            // Same two-phase approach as the DesFire reader. Here the AID is 16 bits and the
            // MADless bitfield starts as five zero bytes, so a file read without that sub-block
            // still gets a zeroed five-byte array.
            var function = ClassicFileFunction.Invalid;
            var name = (string)null;
            var size = 0;
            var doorGroupSize = 0;
            var singleRightsSize = 0;
            var reservationSize = 0;
            var applyingSiteKey = ApplyingKeyType.SiteKey3;
            var maintenanceKey = (byte[])null;
            var id = (ushort)0;
            var aid = (ushort)0;
            var madlessBitField = new byte[5];

            foreach (var subBlock in classicFileBlock.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "CLASSIC_FILE_FUNCTION":
                        function = (ClassicFileFunction)subBlock.Data[1];
                        break;

                    case "CLASSIC_NAME":
                        name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    case "CLASSIC_SIZE":
                        size = subBlock.Data.ToInt32BigEndian();
                        break;
                        
                    case "CLASSIC_APPLYING_SITEKEY":
                        applyingSiteKey = (ApplyingKeyType)subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "CLASSIC_MAINTENANCEKEY":
                        maintenanceKey = subBlock.Data;
                        break;

                    case "CLASSIC_ID":
                        id = subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "CLASSIC_SIZE_DOORGROUPS":
                        doorGroupSize = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "CLASSIC_SIZE_SINGLERIGHTS":
                        singleRightsSize = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "CLASSIC_SIZE_RESERVATIONRIGHTS":
                        reservationSize = subBlock.Data.ToInt32BigEndian();
                        break;
                        
                    case "CLASSIC_AID":
                        aid = subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "CLASSIC_MADLESS_BITFIELD":
                        if (subBlock.Data != null)
                        {
                            // The first payload byte is the number of bitfield bytes that follow,
                            // as GetBitFieldData writes it. Example: payload 05 a b c d e copies a
                            // through e into the array. A count above five makes Array.Copy throw,
                            // since the target holds five bytes.
                            Array.Copy(subBlock.Data, 1, madlessBitField, 0, subBlock.Data[0]);
                        }
                        break;
                }
            }

            ClassicFile file = null;

            // Unlike the DesFire reader, no Classic kind takes a record count, and only the card
            // link kind uses size and the three count values.
            switch (function)
            {
                case ClassicFileFunction.ClassicIdentification:
                    file = new ClassicIdentificationFile();
                    break;

                case ClassicFileFunction.ClassicActuator:
                    file = new ClassicActuatorStatusFile();
                    break;

                case ClassicFileFunction.ClassicLockerLock:
                    file = new ClassicLockerLockFile();
                    break;

                case ClassicFileFunction.ClassicCardLink:
                    file = new ClassicCardLinkDataFile(size);
                    (file as ClassicCardLinkDataFile).NumberOfDoorGroups = doorGroupSize;
                    (file as ClassicCardLinkDataFile).NumberOfSingleRights = singleRightsSize;
                    (file as ClassicCardLinkDataFile).NumberOfReservationRights = reservationSize;
                    break;

                case ClassicFileFunction.ClassicKCA:
                    file = new ClassicKcaFile();
                    break;

                case ClassicFileFunction.ClassicFreeSelection:
                    file = new ClassicFreeSelectionFile();
                    break;

                default:
                    return null;
            }

            if (aid != 0)
            {
                file.ApplicationId = aid;
            }
            file.Name = name;
            file.ApplyingSiteKey = applyingSiteKey;
            file.MaintenanceKey = maintenanceKey;
            file.Id = id;
            // The local bitfield array is assigned itself, not copied, and every recognised file
            // gets one.
            file.MADlessBitfield = madlessBitField;

            return file;
        }

        /// <summary>
        /// Converts a DesFireForeignApplication block to a DesFireForeignApplication object
        /// </summary>
        private static DesFireForeignApplication ToDesFireForeignAppObject(Block desFireAppBlock)
        {
            // Properties are assigned directly on a new object as sub-blocks arrive; a repeated
            // tag overwrites the earlier value and an absent tag leaves the object's own default.
            var foreignApp = new DesFireForeignApplication();

            foreach (var subBlock in desFireAppBlock.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "DESFIRE_APP_SITE_KEY_INDEX":
                        foreignApp.SiteKeyIndex = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_APP_NAME":
                        foreignApp.Name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    case "DESFIRE_APP_SIZE":
                        foreignApp.Size = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_APP_AID":
                        foreignApp.ApplicationId = subBlock.Data.ToUInt32BigEndian();
                        break;
                    
                    case "DESFIRE_APP_CID_POINTERS":
                        foreignApp.CidPointers = subBlock.Data;
                        break;

                    case "DESFIRE_APP_ID":
                        foreignApp.Id = subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "DESFIRE_APP_APPLYING_SITEKEY":
                        foreignApp.ApplyingSiteKey = (ApplyingKeyType)subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "DESFIRE_APP_FILE_ID":
                        foreignApp.FileId = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_APP_MAINTENANCEKEY":
                        // Decoded with the UTF8 option of ToAsciiStringEven, the counterpart of
                        // the ToAsciiByteArrayEven call the writer uses for this key.
                        foreignApp.MaintenanceKey = subBlock.Data.ToAsciiStringEven(StringEncoding.UTF8);
                        break;

                    case "DESFIRE_APP_FOREIGN_APPLICATIONKEY_INDEX":
                        foreignApp.ForeignApplicationKeyIndex = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "DESFIRE_APP_CID_ENCODING":
                        // A null payload maps to encoding value 0 instead of being decoded.
                        foreignApp.CidEncoding = (CidEncoding)(subBlock.Data == null ? 0 : subBlock.Data.ToUInt16BigEndian());
                        break;

                    case "DESFIRE_APP_KEY_USAGE":
                        foreignApp.KeyUsage = (DesfireAppKeyUsage)subBlock.Data.ToInt16BigEndian();
                        break;
                }
            }

            return foreignApp;
        }

        /// <summary>
        /// Converts a ClassicForeignApplication block to a ClassicForeignApplication object
        /// </summary>
        private static ClassicForeignApplication ToClassicForeignAppObject(Block classicAppBlock)
        {
            // Works like the DesFire foreign application reader, with a 16-bit AID, a boolean key
            // flag and an optional MADless bitfield.
            var classicApp = new ClassicForeignApplication();

            foreach (var subBlock in classicAppBlock.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "CLASSIC_APP_SITE_KEY_INDEX":
                        classicApp.SiteKeyIndex = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "CLASSIC_APP_NAME":
                        classicApp.Name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    case "CLASSIC_APP_SIZE":
                        classicApp.Size = subBlock.Data.ToInt32BigEndian();
                        break;

                    case "CLASSIC_APP_AID":
                        classicApp.ApplicationId = subBlock.Data.ToUInt16BigEndian();
                        break;
                    
                    case "CLASSIC_APP_CID_POINTERS":
                        classicApp.CidPointers = subBlock.Data;
                        break;

                    case "CLASSIC_APP_ID":
                        classicApp.Id = subBlock.Data.ToUInt16BigEndian();
                        break;
                    
                    case "CLASSIC_APP_APPLYING_SITEKEY":
                        classicApp.ApplyingSiteKey = (ApplyingKeyType)subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "CLASSIC_APP_MAINTENANCEKEY":
                        classicApp.MaintenanceKey = subBlock.Data.ToAsciiStringEven(StringEncoding.UTF8);
                        break;

                    case "CLASSIC_APP_FOREIGN_APPLICATIONKEY":
                        int i = 0;
                        // The boolean is decoded from the start of the payload with a fresh index,
                        // mirroring the two-byte buffer written in
                        // CreateClassicForeignApplicationBlock.
                        classicApp.ForeignApplicationKeyA = subBlock.Data.ToBoolean(ref i);
                        break;

                    case "CLASSIC_APP_CID_ENCODING":
                        classicApp.CidEncoding = (CidEncoding)(subBlock.Data == null ? 0 : subBlock.Data.ToUInt16BigEndian());
                        break;

                    case "CLASSIC_APP_KEY_USAGE":
                        classicApp.KeyUsage = (ClassicAppKeyUsage)subBlock.Data.ToInt16BigEndian();
                        break;
                        
                    case "CLASSIC_APP_MADLESS_BITFIELD":
                        // The five-byte array is created only when this block appears and the
                        // object has none yet, so an application without the block keeps whatever
                        // bitfield the new object holds.
                        if (classicApp.MADlessBitfield == null)
                        {
                            classicApp.MADlessBitfield = new byte[5];
                        }
                        if (subBlock.Data != null)
                        {
                            // Uses the same length-prefixed layout as the Classic file reader: the
                            // first byte says how many bitfield bytes follow from index 1.
                            Array.Copy(subBlock.Data, 1, classicApp.MADlessBitfield, 0, subBlock.Data[0]);
                        }
                        break;
                }
            }

            return classicApp;
        }

        /// <summary>
        /// Converts a BadgeConfiguration block to a BadgeConfiguration object
        /// </summary>
        private static void ToBadgeConfigurationObject(Block badgeConfigBlock, SiteConfiguration siteConfig)
        {
            // Without a type sub-block the configuration is treated as DesFire, and any type value
            // other than DesFireConfiguration takes the Classic branch below.
            var badgeConfigType = BadgeConfigurationType.DesFireConfiguration;
            var name = (string)null;
            var referencedIds = (ushort[])null;

            foreach (var subBlock in badgeConfigBlock.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "BADGE_CONFIGURATION_TYPE":
                        badgeConfigType = (BadgeConfigurationType)subBlock.Data.ToUInt16BigEndian();
                        break;

                    case "BADGE_CONFIGURATION_NAME":
                        name = subBlock.Data == null ? null : subBlock.Data.ToUnicodeStringBigEndian();
                        break;

                    case "BADGE_CONFIGURATION_REFERENCED_IDS":
                        var bytes = subBlock.Data;
                        // Two bytes per id; an odd trailing byte is ignored because the count is
                        // the length divided by two. Example: 00 01 00 04 00 07 gives the ids 1, 4
                        // and 7.
                        referencedIds = new ushort[bytes.Length / sizeof(ushort)];

                        var index = 0;
                        var j = 0;
                        for (; j < bytes.Length / 2; j++)
                        {
                            referencedIds[j] = bytes.ToUInt16BigEndian(ref index);
                        }
                        break;
                }
            }

            // The configuration is built with siteConfig passed to its constructor; this method
            // neither stores it elsewhere nor returns it.
            if (badgeConfigType == BadgeConfigurationType.DesFireConfiguration)
            {
                var config = new DesFireBadgeConfiguration(siteConfig);
                config.Name = name;

                if (referencedIds != null)
                {
                    // For each id, the first file and the first foreign application with that Id
                    // are added; an id matching both adds both, an id matching none is skipped,
                    // and a repeated id is matched and passed to the add method again.
                    foreach (var id in referencedIds)
                    {
                        foreach (var file in siteConfig.DesFireFiles)
                        {
                            if (file.Id == id)
                            {
                                config.AddDesFireFile(file);
                                break;
                            }
                        }
                        foreach (var app in siteConfig.DesFireForeignApplications)
                        {
                            if (app.Id == id)
                            {
                                config.AddDesFireForeignApplication(app);
                                break;
                            }
                        }
                    }
                }                
            }
            else
            {
                var config = new ClassicBadgeConfiguration(siteConfig);
                config.Name = name;

                if (referencedIds != null)
                {
                    // Classic ids are resolved the same way, against the Classic files and Classic
                    // foreign applications already parsed for this site.
                    foreach (var id in referencedIds)
                    {
                        foreach (var file in siteConfig.ClassicFiles)
                        {
                            if (file.Id == id)
                            {
                                config.AddClassicFile(file);
                                break;
                            }
                        }
                        foreach (var app in siteConfig.ClassicForeignApplications)
                        {
                            if (app.Id == id)
                            {
                                config.AddClassicForeignApplication(app);
                                break;
                            }
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Gets a new array containing the file function
        /// </summary>
        private static byte[] GetFileFunction(DesFireFile desFireFile)
        {
            // Type checks run in this order and the first match decides, so if one listed type
            // derives from another, the earlier check supplies its code. A DesFireFile of an
            // unlisted type gets null.
            if (desFireFile is DesFireCardLinkDataFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireCardLink };
            }
            
            if (desFireFile is DesFireActuatorStatusFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireActuator };
            }
            
            if (desFireFile is DesFireBiometricFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireBiometric };
            }

            if (desFireFile is DesFireIdentificationFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireIdentification };
            }

            if (desFireFile is DesFireLockerLockFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireLockerLock };
            }

            if (desFireFile is DesFireFreeSelectionFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireFreeSelection };
            }
            
            if (desFireFile is DesFireTraceBackFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireTraceBack };
            }

            if (desFireFile is DesFireBasicFile)
            {
                return new byte[] { 0, (byte)DesfireDataFileFunction.DesFireBasic };
            }

            return null;
        }

        /// <summary>
        /// Gets a new array containing the file function
        /// </summary>
        private static byte[] GetFileFunction(ClassicFile classicFile)
        {
            // Same first-match rule as the DesFire overload; a ClassicFile of an unlisted type
            // gets null as its function payload.
            if (classicFile is ClassicActuatorStatusFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicActuator };
            }
            
            if (classicFile is ClassicCardLinkDataFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicCardLink };
            }

            if (classicFile is ClassicIdentificationFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicIdentification };
            }

            if (classicFile is ClassicLockerLockFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicLockerLock };
            }

            if (classicFile is ClassicKcaFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicKCA };
            }
            
            if (classicFile is ClassicFreeSelectionFile)
            {
                return new byte[] { 0, (byte)ClassicFileFunction.ClassicFreeSelection };
            }

            return null;
        }

        /// <summary>
        /// Gets a new array containing the badge function
        /// </summary>
        private static byte[] GetBadgeFunction(BadgeConfiguration badgeConfig)
        {
            // Returns the zero-then-code pair for the two badge kinds and null for any other
            // BadgeConfiguration.
            if (badgeConfig is DesFireBadgeConfiguration)
            {
                return new byte[] { 0, (byte)BadgeConfigurationType.DesFireConfiguration };
            }
            
            if (badgeConfig is ClassicBadgeConfiguration)
            {
                return new byte[] { 0, (byte)BadgeConfigurationType.ClassicConfiguration };
            }
            return null;
        }

        private static byte[] GetBitFieldData(byte[] madlessBitField)
        {
            // Builds a six-byte payload: a length byte followed by the bitfield. Example: a
            // five-byte bitfield b0 to b4 becomes 05 b0 b1 b2 b3 b4, which the readers copy back
            // from index 1 using the leading count. A shorter bitfield leaves trailing zero bytes;
            // one longer than five does not fit and makes Array.Copy throw.
            var maddless = new byte[6];
            if (madlessBitField != null)
            {
                maddless[0] = (byte)madlessBitField.Length;
                Array.Copy(madlessBitField, 0, maddless, 1, madlessBitField.Length);
                return maddless;
            }
            return null;
        }
    }
}

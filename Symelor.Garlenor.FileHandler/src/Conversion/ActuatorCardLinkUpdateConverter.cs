/*
 * Translates ActuatorFile.CardLinkUpdate to and from ACT_CARD_LINK_UPDATE_COMPLETE blocks. ToBlock
 * packs each entry into an ADD_MODIFY_ENTRY record and groups the records into pages by a size
 * budget. It then adds one page block per group under the block's SymelorFile, and each page
 * starts with a CREATION_INFORMATION record holding the page number, page count and a shared
 * timestamp. ToObject handles one page block at a time and appends the entries it finds to the
 * same CardLinkUpdate, creating it on first use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using System.Diagnostics.CodeAnalysis;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.FileHandler.Validation;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorCardLinkUpdateConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// Fixed part of an ADD_MODIFY_ENTRY record, 1 + 10 + 1 + 2 + 4 = 18 bytes: type byte,
        /// 10-byte UID, one byte (a CRC of the update data on write, skipped on read), a 2-byte
        /// little-endian length, and a 4-byte little-endian hash; the update data follows.
        /// </summary>
        private const int AddModifyEntryFixLenght = 18;
        /// <summary>
        /// Size of the hash field; the stored length counts the hash plus the update data, so the
        /// data length is that value minus 4.
        /// </summary>
        private const int HashArrayLength = 4;

        /// <summary>
        /// Gets the GARLENOR tag identifier of the block that is converted into an object of type ActuatorCardLinkUpdate.
        /// </summary>
        public string TagIdentifier
        {
            get
            {
                return "ACT_CARD_LINK_UPDATE_COMPLETE";
            }
        }

        /// <summary>
        /// Gets the sequence index of the converted object in a GARLENOR hierarchy. 
        /// Much of its importance lies in the fact that when converting an object into a block, 
        /// it forces an ordering among sub blocks when added to their corresponding parent blocks.
        /// </summary>
        public int SequenceIndex
        {
            get
            {
                return 42;
            }
        }


        /// <summary>
        /// Parses one page block and ignores a leaf block or one with another tag. Each sub-block
        /// is decoded inside its own try, so an exception from a short or malformed record is
        /// logged and only that record is lost, because an entry is added to the list only after
        /// all of its fields were read.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "The Array.Copy method warning can be ignored.")]
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Using the same Block IOError.")]
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }
            ValidationResult.EnsureNotNull(ref validationResult);

            // Validate source Block
            if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            // initialize ActuatorCardLinkUpdate if needed
            if (actuatorFile.CardLinkUpdate == null)
            {
                // Created only when absent, so entries read from earlier page blocks are kept and
                // the new ones are appended.
                actuatorFile.CardLinkUpdate = new ActuatorCardLinkUpdate();
            }

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    byte[] data = subBlock.Data;
                    switch (subBlock.TagIdentifier)
                    {
                        case "ADD_MODIFY_ENTRY":
                            int start = 0;
                            ActuatorCardLinkUpdateEntry entry = new ActuatorCardLinkUpdateEntry();

                            // read typeInfo
                            UidType uidType = default;
                            // An unknown type byte is only logged; uidType keeps its default value
                            // and parsing continues.
                            if (!ActuatorUserMediaConverter.TryGetTypeInfo(data[start], true, out uidType))
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Critical, $"The UidType value is undefined. Value: {data[start]}");
                                }
                            }
                            entry.UidType = uidType;
                            start += 1;

                            // read uid
                            // check for zero Uid
                            if (!data.ConsistsOfZeros(start, 10))
                            {
                                // We have an Uid
                                bool uidResult = ConversionExtensions.TryDeserialize(data, ref start, out UID uid);
                                if (uidResult)
                                {
                                    entry.Uid = uid;
                                }
                                else
                                {
                                    // On a failed UID parse the cursor is advanced by 10 here and
                                    // an Error issue is recorded; the entry is still added,
                                    // without a Uid.
                                    start += 10;
                                    var message = $"A tag could not be deserialized. Start index: {start}";

                                    ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Error, subBlock, nameof(Block.Data), subBlock.Tag, message);
                                }
                            }
                            else
                            {
                                // Ten zero bytes after the type byte mean no UID: Uid stays unset
                                // and the cursor just skips the field.
                                start += 10;
                            }

                            // read dummy
                            var dummy = data[start];
                            // The byte after the UID is read past and not stored; ToBlock writes a
                            // CRC of the update data into it.
                            start += 1;

                            // read UpdateDataLength
                            byte[] updateDataArrayLenght = new byte[2];
                            Array.Copy(data, start, updateDataArrayLenght, 0, updateDataArrayLenght.Length);
                            // Example: bytes 0x0A 0x00 give 10, meaning a 4-byte hash followed by
                            // 6 bytes of update data.
                            var updateDataLength = updateDataArrayLenght.ToUInt16LittleEndian();
                            start += 2;

                            // read hash
                            byte[] crcArray = new byte[HashArrayLength];
                            Array.Copy(data, start, crcArray, 0, crcArray.Length);
                            entry.Hash = crcArray.ToUInt32LittleEndian();
                            start += 4;

                            // Takes updateDataLength - 4 bytes from offset 18, so with a length of
                            // 10 the data is bytes 18 to 23; a padding byte added by ToBlock is
                            // left unread.
                            entry.CardLinkUpdateDataArray = data.ToByteArray(ref start, updateDataLength - HashArrayLength);
                            actuatorFile.CardLinkUpdate.Entries.Add(entry);
                            break;

                        case "CREATION_INFORMATION":
                            // Only byte 6, the value ToBlock copies from
                            // CardLinkUpdate.NumberOfPages, is read; page number, page count and
                            // timestamp are not kept.
                            actuatorFile.CardLinkUpdate.NumberOfPages = data[6];
                            break;

                        default:
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Error, string.Format("A tag could not be deserialized. Tag: {0}; Exception: {1}", subBlock.TagIdentifier, ex));
                    }
                }
            }
        }

        /// <summary>
        /// Converts a DTO object into a GARLENOR block including any nested sub blocks.
        /// </summary>
        /// <param name="actuatorFile">The DTO that should be converted.</param>
        /// <param name="block">Parent Block for Parameter</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Using the same Block WriteProperty/ServiceRequest.")]
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            // Without a CardLinkUpdate nothing is written; a null or empty Entries list still
            // produces one page holding only CREATION_INFORMATION.
            if (actuatorFile.CardLinkUpdate == null)
            {
                return;
            }

            var entries = actuatorFile.CardLinkUpdate.Entries ?? new List<ActuatorCardLinkUpdateEntry>();
            var symelorFile = block.SymelorFile;
            bool iterate = true;
            int outerIndex = 0;

            // List of Pages
            List<List<Block>> pages = new List<List<Block>>();

            byte numberOfPages;
            uint totalSeconds;

            // split the memory
            while (iterate)
            {
                // each page has internal counter
                uint currentLength = 14u;
                // Each pass builds one page from outerIndex with a fresh budget of 14; iterate is
                // set again only when an entry does not fit, so the loop ends after the page that
                // takes the last entry.
                iterate = false;

                List<Block> pageBlocks = new List<Block>();

                for (int i = outerIndex; i < entries.Count; i++)
                {
                    var entry = entries[i];

                    // TypeInfo + UID + CRC + UpdateDataLenght + Hash + UpdateDataArray
                    int entryLenght = AddModifyEntryFixLenght + entry.CardLinkUpdateDataArray.Length;
                    // Odd record lengths get one zero padding byte: 6 data bytes give 24 bytes, 7
                    // data bytes give 25 stored in 26.
                    int dataLengthDummy = entryLenght % 2;
                    byte[] data = new byte[entryLenght + dataLengthDummy];
                    int index = 0;

                    // TypeInfo
                    data[index++] = ActuatorUserMediaConverter.GetTypeInfoByte(entry.UidType);

                    // UID
                    entry.Uid.Serialize(data, ref index);

                    // Crc
                    data[index++] = Crc.CreateCrc(entry.CardLinkUpdateDataArray);

                    // UpdateDataLength
                    ((ushort)(entry.CardLinkUpdateDataArray.Length + HashArrayLength)).ToByteArrayLittleEndian(data, ref index);

                    // Hash
                    entry.Hash.ToByteArrayLittleEndian(data, ref index);

                    // UpdateData
                    Array.Copy(entry.CardLinkUpdateDataArray, 0, data, index, entry.CardLinkUpdateDataArray.Length);

                    Block entryBlock = new Block(TagInfo.InstanceActuator, "ADD_MODIFY_ENTRY", data);

                    // An entry that alone exceeds the page limit is placed on a page of its own.
                    if (pageBlocks.Count == 0 || currentLength + (2 * entryBlock.TotalLength) < 131072u)
                    {
                        // Each entry costs twice its block's TotalLength against the 131072 limit,
                        // and the first entry of a page is always taken, so every pass makes
                        // progress. Example: if every entry block had a TotalLength of 100, a page
                        // takes 655 entries (14 + 655 × 200 = 131014) and the 656th starts the
                        // next page.
                        currentLength += 2 * entryBlock.TotalLength;
                        pageBlocks.Add(entryBlock);
                    }
                    else
                    {
                        // The entry that did not fit becomes the first of the next pass and its
                        // record is built again there; the block built here is dropped.
                        outerIndex = i;
                        iterate = true;
                        break;
                    }
                }

                // single page
                pages.Add(pageBlocks);
            }

            // One timestamp is taken for all pages, so every page block carries the same creation
            // time.
            numberOfPages = (byte)pages.Count;
            totalSeconds = TimeStamp.UtcNow.TotalSeconds;

            for (byte pageCounter = 0; pageCounter < numberOfPages; pageCounter++)
            {
                Block pageBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
                symelorFile.AddSubBlock(pageBlock);

                byte actualPage = (byte)(pageCounter + 1);
                byte totalPages = numberOfPages;

                // create CreationInformation
                byte[] dataCreationInformation = new byte[] { actualPage, totalPages, 0, 0, 0, 0, actuatorFile.CardLinkUpdate.NumberOfPages, 0 };
                // CREATION_INFORMATION is 8 bytes: 1-based page number, page count, the timestamp
                // as 4 little-endian bytes at offsets 2 to 5, the DTO's NumberOfPages at 6, then a
                // zero byte; page 2 of 3 begins 0x02 0x03.
                int start = 2;
                totalSeconds.ToByteArrayLittleEndian(dataCreationInformation, ref start);
                Block creationInformationBlock = new Block(TagInfo.InstanceActuator, "CREATION_INFORMATION", dataCreationInformation);
                pageBlock.AddSubBlock(creationInformationBlock);

                // add entry blocks
                foreach (Block entryBlock in pages[pageCounter])
                {
                    pageBlock.AddSubBlock(entryBlock);
                }
            }
        }
    }
}

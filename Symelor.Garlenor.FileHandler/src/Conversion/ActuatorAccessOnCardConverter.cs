/*
 * Reads and writes the actuator's access-on-card settings as an ACT_AOC block holding one
 * AOC_CONFIG sub-block of packed little-endian data. ToObject walks the sub-blocks, decodes
 * AOC_CONFIG into an ActuatorAccessOnCard and passes any other tag to ExtensionTagsConverter.
 * ToBlock does the reverse, and only when the file has access-on-card data.
 */
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Reflection;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// This class is the converter for ACTUATOR_ACCESS_ON_CARD
    /// </summary>
    internal class ActuatorAccessOnCardConverter : IConverter<ActuatorFile>
    {
        #region Properties
        public string TagIdentifier
        {
            get
            {
                return "ACT_AOC";
            }
        }

        public int SequenceIndex
        {
            get
            {
                return 98;
            }
        }
        #endregion

        #region Methods

        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }
            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block has no sub-blocks, and a block with another tag belongs to another
            // converter, so both cases leave actuatorFile untouched.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            ActuatorAccessOnCard actuatorAccessOnCard = new ActuatorAccessOnCard();

            // Each sub-block is decoded in its own try, so an exception is logged and the loop
            // goes on with the next sub-block.
            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    if (subBlock.TagIdentifier == "AOC_CONFIG")
                    {
                        int index = 0;
                        // The layout is site (2 bytes), access number (2), data-on-card number (4)
                        // and count (1). They are read in turn through the shared index, so the
                        // count comes from offset 8.
                        actuatorAccessOnCard.AccessOnCardSite = subBlock.Data.ToUInt16LittleEndian(ref index);
                        actuatorAccessOnCard.AccessOnCardNumber = subBlock.Data.ToUInt16LittleEndian(ref index);
                        actuatorAccessOnCard.DataOnCardNumber = subBlock.Data.ToUInt32LittleEndian(ref index);
                        actuatorAccessOnCard.NumberOfCardsToWrite = subBlock.Data[index];
                        actuatorFile.AccessOnCard = actuatorAccessOnCard;
                    }
                    else
                    {
                        // other tags than AOC configuration.
                        ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Format("A tag could not be deserialized. Tag: {0}; Exception: {1}", subBlock.TagIdentifier, ex));
                    }
                }
            }
            // Once a matching block has been found, this assignment runs even when no AOC_CONFIG
            // was present or its decoding failed part way. The file then gets an object with
            // default or partly filled values.
            actuatorFile.AccessOnCard = actuatorAccessOnCard;
        }

        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            ActuatorAccessOnCard accessOnCard = actuatorFile.AccessOnCard;
            if (accessOnCard == null)
            {
                return;
            }

            // The new ACT_AOC block goes into the block's SymelorFile as a sub-block of the file,
            // not under block itself.
            SymelorFile symelorFile = block.SymelorFile;

            // ACT_AOC -> AOC_CONFIG
            var accessOnCardBlock = new Block(TagInfo.InstanceActuator, TagIdentifier);
            symelorFile.AddSubBlock(accessOnCardBlock);

            
            // The fields use nine bytes, so the tenth byte stays zero.
            var aocConfigData = new byte[10];
            int index = 0;
            accessOnCard.AccessOnCardSite.ToByteArrayLittleEndian(aocConfigData, ref index);
            accessOnCard.AccessOnCardNumber.ToByteArrayLittleEndian(aocConfigData, ref index);
            accessOnCard.DataOnCardNumber.ToByteArrayLittleEndian(aocConfigData, ref index);
            aocConfigData[index] = accessOnCard.NumberOfCardsToWrite;
            accessOnCardBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "AOC_CONFIG", aocConfigData));            
        }
        #endregion
    }
}

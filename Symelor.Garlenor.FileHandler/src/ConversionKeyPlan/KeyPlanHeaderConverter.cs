/*
 * Reads and writes the HEADER block of a key plan file, which holds the key plan number and the
 * SPC value. ToObject reads KEYPLAN as an ASCII string in ActuatorFile.StringEncodingPage and SPC
 * as a little-endian 32-bit unsigned integer. Each sub-block is handled in its own try block, so a
 * tag that fails is only logged and the rest are still read. ToBlock adds a HEADER block with the
 * same two tags to the owning file.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;

namespace Symelor.Garlenor.FileHandler.ConversionKeyPlan
{
    internal class KeyPlanHeaderConverter : IConverter<KeyPlanFile>
    {
        #region IConverter Members

        public string TagIdentifier
        {
            get { return "HEADER"; }
        }

        public int SequenceIndex
        {
            get { return 0; }
        }

        public void ToObject(Block block, KeyPlanFile keyPlanFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            ValidationResult.EnsureNotNull(ref validationResult);
            // A leaf block, or one with a different tag, returns at once and leaves keyPlanFile
            // unchanged.
            if (block.IsLeaf
                || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }

            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    // If a tag appears twice, the last one that decodes overwrites the earlier
                    // value.
                    switch (subBlock.TagIdentifier)
                    {
                        case "KEYPLAN":
                            keyPlanFile.KeyPlanNumber = subBlock.Data.ToAsciiStringEven(ActuatorFile.StringEncodingPage);
                            break;
                        case "SPC":
                            // SPC is little-endian here, unlike the big-endian values in the card
                            // configuration converter.
                            keyPlanFile.Spc = subBlock.Data.ToUInt32LittleEndian();
                            break;
                        default:
                            //unknown tag -> do nothing
                            break;
                    }
                }
                catch (Exception exc)
                {
                    if (Logger.IsOn)
                        Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Warning, 
                            $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exc.ToString()}");
                    //Problem deserializing 1 tag should not make the complete import
                    //fail.
                }
            }
        }

        /// <summary>
        /// The HEADER block goes onto block.SymelorFile rather than under block. KEYPLAN is encoded
        /// with a length argument of 12 and SPC as little-endian bytes, mirroring what ToObject
        /// reads.
        /// </summary>
        public void ToBlock(KeyPlanFile keyPlanFile, Block block)
        {
            SymelorFile symelorFile = block.SymelorFile;
            Block headerBlock = new Block(TagInfo.InstanceActuator, "HEADER");
            symelorFile.AddSubBlock(headerBlock);

            Block keyPlanBlock = new Block(TagInfo.InstanceActuator);
            keyPlanBlock.TagValue = TagInfo.InstanceActuator["KEYPLAN"].TagValue;
            keyPlanBlock.Data = keyPlanFile.KeyPlanNumber.ToAsciiByteArrayFixLength(ActuatorFile.StringEncodingPage, 12);
            headerBlock.AddSubBlock(keyPlanBlock);
            headerBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "SPC", Convert.ToUInt32(keyPlanFile.Spc).ToByteArrayLittleEndian()));
        }

        #endregion
    }
}

/*
 * Reads and writes the footer section of actuator files and actuator tracebacks. Both interfaces
 * forward to one pair of private helpers that work on the shared base type. On write, a SHA-1
 * digest of the file's binary form, as it stands at that moment, is stored on the object and
 * appended as a FOOTER block. On read, the FOOTER sub-blocks are copied back into the object's
 * properties.
 */
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Diagnostics;
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorFooterConverter : 
        IConverter<ActuatorFile>, 
        IConverter<ActuatorTraceback>
    {
        #region IConverter<ActuatorFile> -

        /// <summary>
        /// Identifies the related tag of the format configuration.
        /// </summary>
        public String TagIdentifier
        {
            get
            {
                return "FOOTER";
            }
        }

        public Int32 SequenceIndex
        {
            get
            {
                return 100;
            }
        }

        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            ToFooterObject(block, actuatorFile, ref validationResult);
        }

        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            ToFooterBlock(actuatorFile, block);
        }
        #endregion

        #region IConverter<ActuatorTraceback> -
        
        public void ToObject(Block block, ActuatorTraceback actuatorFile, ref ValidationResult validationResult)
        {
            ToFooterObject(block, actuatorFile, ref validationResult);
        }

        public void ToBlock(ActuatorTraceback actuatorTraceBack, Block block)
        {
            ToFooterBlock(actuatorTraceBack, block);
        }
        #endregion

        #region Private Helping Routines -

        /// <summary>
        /// Fills FileHash and PasswordVerification from the FOOTER_HASH and FOOTER_PWD_VERIFICATION
        /// sub-blocks by assigning the raw data, so an absent sub-block leaves that property
        /// unchanged.
        /// </summary>
        private void ToFooterObject(Block block, ActuatorFileBase actuatorFileBase, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block has no sub-blocks, so there is nothing to read and the object is left
            // as it was.
            if (block.IsLeaf)
                return;

            foreach (var subBlock in block.SubBlocks)
            {
                var tag = subBlock.Tag;

                // Sub-blocks without a tag are skipped without logging or a validation entry.
                if (tag != null)
                {
                    switch (tag.Identifier)
                    {
                        case "FOOTER_HASH":
                            actuatorFileBase.FileHash = subBlock.Data;
                            break;

                        case "FOOTER_PWD_VERIFICATION":
                            actuatorFileBase.PasswordVerification = subBlock.Data;
                            break;

                        default:
                            {
                                // Unknown tags go to the extension converter only for an
                                // ActuatorFile; for an ActuatorTraceback they are ignored.
                                if (actuatorFileBase is ActuatorFile actuatorFile)
                                {
                                    ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                                }
                            } break;
                    }
                }
            }
        }

        /// <summary>
        /// The digest covers only the sub-blocks the file holds when this runs; the footer itself
        /// is appended afterwards and so is not part of the hash.
        /// </summary>
        private void ToFooterBlock(ActuatorFileBase actuatorFile, Block block)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // The footer is attached to the whole file reached through the given block, not to the
            // block passed in.
            var symelorFile = block.SymelorFile;

            // Footer block
            Byte[] buffer = new SHA1CryptoServiceProvider().ComputeHash(SymelorFileParser.ToBinary(symelorFile));

            // Both properties receive the same digest array, so the two written sub-blocks carry
            // identical bytes.
            actuatorFile.FileHash = buffer;
            actuatorFile.PasswordVerification = buffer;

            // The reader matches sub-blocks by tag identifier, so the order of the two sub-blocks
            // below does not affect reading.
            var footerBlock = new Block(TagInfo.InstanceActuator, "FOOTER");
            symelorFile.AddSubBlock(footerBlock);

            footerBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "FOOTER_HASH", actuatorFile.FileHash));
            footerBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "FOOTER_PWD_VERIFICATION", actuatorFile.PasswordVerification));
        }
        #endregion
    }
}

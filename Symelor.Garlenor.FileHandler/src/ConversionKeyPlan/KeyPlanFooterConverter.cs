/*
 * Reads and writes the FOOTER block of a key plan file, which holds a SHA-1 hash of the file.
 * ToObject copies the stored FOOTER_HASH bytes into keyPlanFile.FileHash without checking them.
 * ToBlock computes a new hash over the file as serialized so far and appends it in a FOOTER block.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System.Security.Cryptography;

namespace Symelor.Garlenor.FileHandler.ConversionKeyPlan
{
    internal class KeyPlanFooterConverter :IConverter<KeyPlanFile>
    {
        #region IConverter Members

        public string TagIdentifier
        {
            get { return "FOOTER"; }
        }

        public int SequenceIndex
        {
            get { return 100; }
        }

        public void ToObject(Block block, KeyPlanFile keyPlanFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            if (block.IsLeaf)
            {
                //empty block
                return;
            }

            foreach (Block subBlock in block.SubBlocks)
            {
                // Tag?.Identifier sends a sub-block with no Tag to the default branch instead of
                // throwing. Unlike the header converter, this method does not check the block's
                // own tag.
                switch (subBlock.Tag?.Identifier)
                {
                    case "FOOTER_HASH":
                        keyPlanFile.FileHash = subBlock.Data;
                        break;
                    default:
                        break;
                }
            }            
        }

        public void ToBlock(KeyPlanFile keyPlanFile, Block block)
        {
            if (Logger.IsOn)
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            SymelorFile file = block.SymelorFile;
            var sha = new SHA1CryptoServiceProvider();
            // The hash covers only the blocks already in the file when this runs; the FOOTER block
            // added afterwards is not part of it, so every other block must be added first.
            var newHash = sha.ComputeHash(SymelorFileParser.ToBinary(file));
            
            // Replaces any hash read earlier with the newly computed 20-byte SHA-1 value.
            keyPlanFile.FileHash = newHash;
            
            Block footerBlock = new Block(TagInfo.InstanceActuator, "FOOTER");
            file.AddSubBlock(footerBlock);
            footerBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "FOOTER_HASH", keyPlanFile.FileHash));
        }

        #endregion
    }
}

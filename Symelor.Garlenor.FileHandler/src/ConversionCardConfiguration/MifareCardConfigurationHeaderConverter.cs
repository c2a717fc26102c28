/*
 * Converts a MifareCardConfiguration's header, which is its name plus eight site key states, to
 * and from a HEADER block of sub-blocks. ToObject fills an existing configuration from a HEADER
 * block, decoding the name as big-endian Unicode and the key states through
 * ConvertToSiteKeyStateArray. ToBlock writes the same two sub-blocks into a new HEADER block added
 * to the file of the passed block. Site key states travel as exactly eight bytes, one per state.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.DTO;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using static Symelor.Garlenor.DTO.Validation.ValidationResult;

namespace Symelor.Garlenor.FileHandler.ConversionCardConfiguration
{
    #region MifareCardConfigurationHeaderConverter

    internal class MifareCardConfigurationHeaderConverter : IConverter<MifareCardConfiguration>
    {
        #region IConverter<MifareCardConfiguration> Members

        public string TagIdentifier
        {
            get { return "HEADER"; }
        }

        public int SequenceIndex
        {
            get { return 0; }
        }

        public void ToObject(Block block, MifareCardConfiguration cardConfig, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            EnsureNotNull(ref validationResult);

            // Leaf blocks and blocks with any other tag return without changing the configuration.
            if ((block.IsLeaf) || (block.TagIdentifier != TagIdentifier))
                return;

            foreach (Block subBlock in block.SubBlocks)
            {
                byte[] data = subBlock.Data;

                switch (subBlock.TagIdentifier)
                {
                    case "CARD_CONFIGURATION_NAME" : cardConfig.Name = (data == null) ? null : data.ToUnicodeStringBigEndian(); break;
                    // A malformed key state sub-block throws FormatException out of ToObject
                    // instead of being recorded in validationResult.
                    case "SITE_KEY_STATES"         : ConvertToSiteKeyStateArray(data, cardConfig);                              break;
                    default: break;
                }
            }
        }

        public void ToBlock(MifareCardConfiguration cardConfig, Block block)
        {
            if(cardConfig == null) return;
            SymelorFile symelorFile = block.SymelorFile;

            Block headerBlock = new Block(TagInfo.InstanceMifareCardConfiguration, TagIdentifier);
            symelorFile.AddSubBlock(headerBlock);

            Block block2;

            if (cardConfig.Name != null)
            {
                block2 = new Block(TagInfo.InstanceMifareCardConfiguration);
                block2.TagValue = TagInfo.InstanceMifareCardConfiguration["CARD_CONFIGURATION_NAME"].TagValue;
                block2.Data = cardConfig.Name.ToUnicodeByteArrayBigEndian();
                headerBlock.AddSubBlock(block2);
            }
                        
            block2 = new Block(TagInfo.InstanceMifareCardConfiguration);
            block2.TagValue = TagInfo.InstanceMifareCardConfiguration["SITE_KEY_STATES"].TagValue;
            // Each of the first eight states is cast to one byte, so SiteKeyStates must hold at
            // least eight entries or the indexing throws.
            var byteArray = new byte[8];
            for(int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = (byte) cardConfig.SiteKeyStates[i];
            }
            block2.Data = byteArray;
            headerBlock.AddSubBlock(block2);
        }

        /// <summary>
        /// Decodes the eight-byte key state sub-block into the configuration's existing
        /// SiteKeyStates array, index for index, without replacing that array.
        /// </summary>
        private static void ConvertToSiteKeyStateArray(byte[] byteArray, MifareCardConfiguration cardConfiguration)
        {
            // A null array or any length other than eight is rejected before anything is written,
            // so a bad sub-block leaves the states unchanged.
            if(byteArray == null || byteArray.Length != 8)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "The length of the byte array must be 8!");
                throw new FormatException("The length of the byte array must be 8!");
            }

            SiteKeyState[] stateArray = new SiteKeyState[8];

            for (int i = 0; i < stateArray.Length; i++)
            {
                // Each byte is cast straight to SiteKeyState with no range check. For example,
                // byte 2 at position 3 sets SiteKeyStates[3] to the state with value 2, and a
                // number with no defined state is kept as it is.
                cardConfiguration.SiteKeyStates[i] = (SiteKeyState) byteArray[i];
            }
        }


        #endregion
    }
    #endregion
}

/*
 * Converts the Apple Wallet access settings of an actuator file between a tree of tagged blocks
 * and an ActuatorApplWallet-style object, in both directions. ToObject walks the sub-blocks of a
 * matching block and fills a new ActuatorAppleWallet field by field. Sub-tags it does not know go
 * to ExtensionTagsConverter. ToBlock writes the same twelve settings back as sub-blocks, in a
 * fixed order, under a new block that it adds to the block's SymelorFile. Most single-byte values
 * are written as two bytes with a zero pad, and the terminal capabilities bytes are reversed on
 * both read and write, so the two methods round-trip.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorAppleWalletConverter : IConverter<ActuatorFile>
    {
        /// <summary>
        /// ToBlock writes this text as a literal rather than reading this property, so a change
        /// here must be made there too.
        /// </summary>
        public string TagIdentifier => "ACT_APPLE_WALLET_ACCESS";
        public int SequenceIndex => 25;

        /// <summary>
        /// Reads one ACT_APPLE_WALLET_ACCESS block into actuatorFile.AppleWallet. Each sub-tag sets
        /// one field, and if a sub-tag appears twice, the later one wins.
        /// </summary>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            // This runs before the tag check, so it happens even when the block turns out not to
            // be one this converter handles.
            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block or a block with another tag leaves actuatorFile unchanged, including
            // any AppleWallet it already holds.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            // Any earlier AppleWallet is replaced, not merged into. It is attached before the
            // loop, so fields read before a failing sub-tag are kept.
            ActuatorAppleWallet appleWallet = new ActuatorAppleWallet();
            actuatorFile.AppleWallet = appleWallet;
            foreach (Block subBlock in block.SubBlocks)
            {
                // A sub-block whose Data is too short makes the indexing throw. That one tag is
                // logged and skipped, and the rest are still read.
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "APPLE_WALLET_ACCESS_ACTIVATED":
                            // Only the first byte is used, so the zero pad byte that ToBlock adds
                            // is ignored.
                            appleWallet.AppleWalletActivated = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_USER_INTERACTION":
                            appleWallet.UserInteraction = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_TERMINAL_TYPE":
                            appleWallet.TerminalType = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_TERMINAL_SUB_TYPE":
                            appleWallet.TerminalSubType = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_TCI":
                            // The three bytes are stored in reverse order: Data {0x11, 0x22, 0x33}
                            // becomes {0x33, 0x22, 0x11}. Fewer than three bytes throws before the
                            // field is set, so it stays null.
                            byte[] array = new byte[3];
                            array[2] = subBlock.Data[0];
                            array[1] = subBlock.Data[1];
                            array[0] = subBlock.Data[2];
                            appleWallet.TerminalCapabilitiesIdentifier = array;
                            break;
                        case "APPLE_WALLET_ACCESS_PRIVACY_KEY_NUMBER":
                            appleWallet.PrivacyKeyNumber = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_AUTH_KEY_NUMBER":
                            appleWallet.AuthenticationKeyNumber = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_AID":
                            // ToBlock clears the fourth byte, so values it writes never exceed
                            // 0xFFFFFF.
                            appleWallet.ApplicationId = subBlock.Data.ToUInt32LittleEndian();
                            break;
                        case "APPLE_WALLET_ACCESS_FILE_ID":
                            appleWallet.FileId = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_CID_TYPE_INDEX":
                            appleWallet.CidTypeIndex = subBlock.Data[0];
                            break;
                        case "APPLE_WALLET_ACCESS_CID_OFFSET":
                            // Two little-endian bytes, with no pad byte, match what ToBlock writes
                            // for this tag.
                            appleWallet.CidOffset = subBlock.Data.ToUInt16LittleEndian();
                            break;
                        case "APPLE_WALLET_ACCESS_CID_LENGTH":
                            appleWallet.CidLength = subBlock.Data[0];
                            break;
                        default:
                            // Unknown sub-tags get the whole actuatorFile, so extension data can
                            // land outside AppleWallet.
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                            $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exception}"
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when AppleWallet is null. Otherwise the new block is added to
        /// block.SymelorFile, not as a child of block, and all twelve sub-blocks are always written
        /// whatever their values.
        /// </summary>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            if (actuatorFile.AppleWallet is null)
            { return; }

            SymelorFile symelorFile = block.SymelorFile;

            Block actuatorAppleWalletBlock = new Block(TagInfo.InstanceActuator, "ACT_APPLE_WALLET_ACCESS");
            symelorFile.AddSubBlock(actuatorAppleWalletBlock);

            ActuatorAppleWallet appleWallet = actuatorFile.AppleWallet;

            // One value byte followed by a zero pad byte. ToObject reads only the first byte.
            byte[] bytes = new byte[] { appleWallet.AppleWalletActivated, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_ACTIVATED", bytes));

            bytes = new byte[] { appleWallet.UserInteraction, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_USER_INTERACTION", bytes));

            bytes = new byte[] { appleWallet.TerminalType, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_TERMINAL_TYPE", bytes));

            bytes = new byte[] { appleWallet.TerminalSubType, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_TERMINAL_SUB_TYPE", bytes));

            // This undoes the reversal done in ToObject and pads to four bytes: {0x33, 0x22, 0x11}
            // is written as {0x11, 0x22, 0x33, 0}.
            if (appleWallet.TerminalCapabilitiesIdentifier != null && appleWallet.TerminalCapabilitiesIdentifier.Length == 3)
            {
                bytes = new byte[] { appleWallet.TerminalCapabilitiesIdentifier[2], appleWallet.TerminalCapabilitiesIdentifier[1],
                    appleWallet.TerminalCapabilitiesIdentifier[0], 0
                };
                actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_TCI", bytes));
            }
            else
            {
                // A null or wrongly sized identifier still writes the tag, as four zero bytes, so
                // the set of sub-tags stays the same.
                actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_TCI", new byte[4]));
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, "ActuatorAppleWallet.TerminalCapabilitiesIdentifier is out of range.");
                }
            }

            bytes = new byte[] { appleWallet.PrivacyKeyNumber, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_PRIVACY_KEY_NUMBER", bytes));

            bytes = new byte[] { appleWallet.AuthenticationKeyNumber, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_AUTH_KEY_NUMBER", bytes));

            // The application id is written as four little-endian bytes, so bytes[3] is its most
            // significant byte. For example, 0x01ABCDEF gives EF CD AB 01. The 01 is cleared and
            // 0x00ABCDEF is stored, with a warning.
            bytes = new byte[4];
            int offset = 0;
            appleWallet.ApplicationId.ToByteArrayLittleEndian(bytes, ref offset);
            if (bytes[3] != 0)
            {
                bytes[3] = 0;
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                        $"ActuatorAppleWallet.DesFireApplicationId is too big ({appleWallet.ApplicationId}).");
                }
            }
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_AID", bytes));

            bytes = new byte[] { appleWallet.FileId, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_FILE_ID", bytes));

            bytes = new byte[] { appleWallet.CidTypeIndex, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_CID_TYPE_INDEX", bytes));

            // The offset is reset, so the two little-endian bytes start at index 0 of the new
            // array.
            bytes = new byte[2];
            offset = 0;
            appleWallet.CidOffset.ToByteArrayLittleEndian(bytes, ref offset);
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_CID_OFFSET", bytes));

            // The last sub-tag written. ToObject does not depend on this order, because it
            // switches on the tag.
            bytes = new byte[] { appleWallet.CidLength, 0 };
            actuatorAppleWalletBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "APPLE_WALLET_ACCESS_CID_LENGTH", bytes));
        }
    }
}

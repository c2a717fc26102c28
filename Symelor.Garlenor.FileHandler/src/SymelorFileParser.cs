/*
 * Converts between bytes and the block tree. Reading puts all bytes into the root's Data and then
 * splits them recursively into records of start tag, word length, value and end tag. Writing walks
 * the tree recursively and emits that framing around every block except the root. Tag values,
 * lengths and byte runs are read and written through the Utility helpers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler
{
    internal static class SymelorFileParser
    {
        public static SymelorFile ToBlock(TagInfo tagInfo, byte[] binary)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            SymelorFile block = new SymelorFile(tagInfo);
            block.Data = binary;
            InterpretBlockData(tagInfo, block);
            return block;
        }

        public static byte[] ToBinary(SymelorFile block)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            return GetTotalData(block);
        }

        private static byte[] GetTotalData(Block block)
        {
            // The buffer is TotalLength words times 2 bytes. For the root, TotalLength equals
            // Length, so no room is reserved for framing.
            byte[] totalBinary = new byte[(int)block.TotalLength * 2];
            int totalOffset = 0;
            // The root has no parent, so no tag or length word is written for it.
            if (block.Parent != null)
            {
                Utility.UShortToArray(totalBinary, ref totalOffset, block.TagValue);
                Utility.UShortToArray(totalBinary, ref totalOffset, (ushort)block.Length);
            }

            byte[] data = block.Data;
            // Data wins over SubBlocks. Empty data reads as null, so a container block falls
            // through to its children.
            if (data != null)
            {
                Utility.ArrayToArray(totalBinary, ref totalOffset, data);
            }
            else
            {
                List<Block> subBlocks = block.SubBlocks;
                if (subBlocks != null)
                {
                    foreach (Block subBlock in subBlocks)
                    {
                        // Each child is serialized into its own array and copied in. A child with
                        // 4 data bytes produces 10 bytes: its tag, the length 2, the data, and its
                        // tag again.
                        Utility.ArrayToArray(totalBinary, ref totalOffset, GetTotalData(subBlock));
                    }
                }
            }

            if (block.Parent != null)
            {
                Utility.UShortToArray(totalBinary, ref totalOffset, block.TagValue);
            }

            return totalBinary;
        }

        /// <summary>
        /// Data blocks are never split. The root is always split, because SymelorFile reports
        /// IsDataBlock as false.
        /// </summary>
        private static void InterpretBlockData(TagInfo tagInfo, Block parent)
        {
            // Data blocks and empty blocks stay leaves and keep their raw bytes.
            if (parent.IsDataBlock)
                return;

            if (parent.Data == null || parent.Data.Length == 0)
                return;

            int len = 0;
            byte[] value;

            ushort startTagValue, endTagValue;

            // The limit comes from Length, which counts whole words. An 11-byte input gives Length
            // 5, so only 10 bytes are parsed.
            uint binaryLength = parent.Length * 2;
            // The Data getter returns a copy, so clearing the parent's Data in AddSubBlock does
            // not disturb this loop.
            byte[] data = parent.Data;
            int position = 0;

            while (position < binaryLength)
            {
                startTagValue = Utility.ArrayToUShort(data, ref position);
                // The length field counts words, so it is doubled to get a byte count.
                len = Utility.ArrayToUShort(data, ref position) * 2;
                value = Utility.ArrayToArray(data, ref position, len);
                endTagValue = Utility.ArrayToUShort(data, ref position);

                // A mismatch stops parsing with an InvalidOperationException that shows both
                // values in hex.
                if (startTagValue != endTagValue)
                {
                    throw new InvalidOperationException("start tag does not match the end tag. tag 0x" + startTagValue.ToString("X4") + " expected, found 0x" + endTagValue.ToString("X4"));
                }

                Block subBlock = new Block(tagInfo);
                subBlock.TagValue = startTagValue;
                subBlock.Data = value;
                // The first child clears the parent's Data, so the parent is later written from
                // its children.
                parent.AddSubBlock(subBlock);
            }

            // The recursion runs only after the whole level is split. By then each child's Parent
            // is set, so IsDataBlock can use the full tag path.
            if (parent.SubBlocks != null)
            {
                foreach (Block subBlock in parent.SubBlocks)
                {
                    InterpretBlockData(tagInfo, subBlock);
                }
            }
        }
    }
}

/*
 * Models one node of a tag-length-value tree. Each Block holds a 16-bit tag value and either raw
 * data bytes or a list of child blocks, and each child links back to its parent. Length and
 * TotalLength count 2-byte words and add up the children recursively; the parser uses these counts
 * to size and write the binary. The block's tag path is built by walking up through Parent and is
 * looked up in the shared TagInfo to find the Tag row. That row decides whether the block holds
 * data or children. The top of a tree is a SymelorFile, which the SymelorFile property reaches
 * from any node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using JetBrains.Annotations;

namespace Symelor.Garlenor.FileHandler
{
    // A Block represents 4 bytes followed by a "data" datatype.
    //
    // Means it's a wrapper for:
    //
    //Start tag      0..65534, 0, FFFFH (hex tag values allowed, 1 byte)
    //Length 0..4096 (1 word)
    //DATATYPE V     With (length x 2) bytes of data
    //End tag 0..65534   (tag value with 1 byte)
    internal class Block
    {
        internal const int MaxBlockValueSize = 131072;

        private ushort _TagValue;
        private byte[] _Data;
        private List<Block> _SubBlocks;
        private Block _Parent;

        public virtual ushort TagValue
        {
            get
            {
                return _TagValue;
            }

            set
            {
                _TagValue = value;
            }
        }

        [NotNull]
        protected byte[] DataProtected
        {
            get
            {
                return _Data;
            }

            set
            {
                _Data = value;
            }
        }

        public List<Block> SubBlocks
        {
            get
            {
                return _SubBlocks;
            }

            set
            {
                _SubBlocks = value;
            }
        }

        public Block Parent
        {
            get
            {
                return _Parent;
            }

            set
            {
                _Parent = value;
            }
        }

        public SymelorFile SymelorFile
        {
            get
            {
                // Walks up to the top node. The result is null when that node is not a
                // SymelorFile, for example for a block that was never attached.
                Block root = this;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }

                return root as SymelorFile;
            }
        }

        public virtual string TagValueAsString => string.Format(CultureInfo.InvariantCulture, "{0:X4}", TagValue);

        public uint Length
        {
            get
            {
                uint length = 0;

                // The length field counts the data bytes only in words (2 bytes each).
                if (DataProtected != null)
                {
                    // Integer division drops an odd trailing byte: 5 data bytes give a Length of 2
                    // words.
                    length = Convert.ToUInt32(DataProtected.Length / 2);
                }

                if (SubBlocks != null)
                {
                    foreach (Block subBlock in SubBlocks)
                    {
                        // A child's TotalLength includes its own 3 words of framing, so a parent
                        // with one 4-byte child has a Length of 2 + 3 = 5.
                        length += subBlock.TotalLength;
                    }
                }

                return length;
            }
        }

        public byte[] Data
        {
            get
            {
                // An empty array is reported as null, the same as no data. GetTotalData therefore
                // falls back to SubBlocks in both cases. The getter returns a copy, so callers
                // cannot change the stored bytes.
                int dataLen = DataProtected == null ? 0 : DataProtected.Length;
                if (dataLen == 0)
                {
                    return null;
                }

                var result = new byte[dataLen];
                Array.Copy(DataProtected, result, dataLen);
                return result;
            }

            set
            {
                if (value == null)
                {
                    _Data = null;
                }
                else
                {
                    // The setter stores a copy, so later changes to the caller's array do not
                    // reach the block.
                    _Data = new byte[value.Length];
                    Array.Copy(value, _Data, value.Length);
                }
            }
        }

        public string DataAsString
        {
            get
            {
                if (DataProtected == null)
                {
                    return string.Empty;
                }

                // Each byte becomes the char with the same code (0 to 255). Trailing NUL chars are
                // then trimmed, which also removes the padding the setter adds.
                var data = new char[DataProtected.Length];
                char[] trimChar = new char[] { (char)0 };
                for (var i = 0; i < DataProtected.Length; i++)
                {
                    data[i] = (char)DataProtected[i];
                }

                var result = new string(data);
                return result.TrimEnd(trimChar);
            }

            set
            {
                if (value == null)
                {
                    // Null stores an empty array rather than null; the Data getter still reports
                    // it as null.
                    _Data = new byte[0];
                }
                else
                {
                    int dataoffset = 0;

                    // Always append an end of string char if len is uneven
                    // The actual content of this char do not count, only the char count matters  to all readers of this file
                    if (value.Length % 2 == 1)
                    {
                        value += (char)0;
                    }

                    // The buffer has one byte per character, so "ABC" padded to "ABC\0" gives 4
                    // bytes, which is 2 words.
                    _Data = new byte[value.Length];
                    Utility.StringToArray(_Data, ref dataoffset, value);
                }
            }
        }

        public string DataAsGuiString
        {
            get
            {
                if (DataProtected == null)
                {
                    return null;
                }

                var resultString = new StringBuilder();
                foreach (byte dataByte in DataProtected)
                {
                    // Each byte is written as two hex digits followed by two spaces: bytes 0x01
                    // and 0xAB give "01  AB  ", including the trailing spaces.
                    resultString.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", dataByte));
                    resultString.Append("  ");
                }

                return resultString.ToString();
            }
        }

        public virtual uint TotalLength
        {
            get
            {
                // The 3 extra words are the start tag, the length word and the end tag. For 4 data
                // bytes, Length is 2, TotalLength is 5, and the block takes 10 bytes in the
                // binary.
                return Length + 3;
            }
        }

        public virtual bool IsDataBlock
        {
            get
            {
                // If the tag table has a row for this path, its IsDataTag flag decides. Otherwise,
                // a block with no parent is not data. Data shorter than 6 bytes is treated as
                // data, because the smallest child (tag, length and end tag with no value) needs 6
                // bytes. An unknown direct child of the file counts as a container, and an unknown
                // deeper block counts as data.
                var tag = Tag;

                if (tag == null)
                {
                    var parent = Parent;

                    if (parent == null)
                    {
                        return false;
                    }

                    if (DataProtected != null && DataProtected.Length < 6)
                    {
                        return true;
                    }

                    return !(parent is SymelorFile);
                }

                return tag.IsDataTag;
            }
        }

        public bool IsLeaf => SubBlocksProtected == null || SubBlocksProtected.Count == 0;

        /// <summary>
        /// The lookup uses the full path, not just the tag value, so the same value can match
        /// different rows at different levels.
        /// </summary>
        public Tag Tag => TagInfo.GetTag(TagPath);

        public string TagIdentifier => Tag?.Identifier;

        [NotNull]
        protected ushort TagValueProtected
        {
            get
            {
                return _TagValue;
            }

            set
            {
                _TagValue = value;
            }
        }

        [CanBeNull]
        protected List<Block> SubBlocksProtected
        {
            get
            {
                return _SubBlocks;
            }
        }

        [CanBeNull]
        protected Block ParentProtected
        {
            get
            {
                return _Parent;
            }

            set
            {
                _Parent = value;
            }
        }

        [NotNull]
        internal ushort[] TagPath
        {
            get
            {
                // The loop stops at the node with no parent, so the root's value is never read;
                // SymelorFile.TagValue would throw. A block 0x0102 under 0x0100 under the file
                // gives {0x0100, 0x0102}, and the root itself gives an empty array.
                var tagValues = new List<ushort>();

                var block = this;
                while (block.Parent != null)
                {
                    tagValues.Insert(0, block.TagValue);
                    block = block.Parent;
                }

                return tagValues.ToArray();
            }
        }

        internal TagInfo TagInfo { get; private set; }

        /// <summary>
        /// Leaves the tag value at 0 and the data at null; SymelorFileParser sets TagValue and Data
        /// afterwards.
        /// </summary>
        public Block(TagInfo tagInfo)
        {
            TagInfo = tagInfo;
        }

        public Block([NotNull] TagInfo tagInfo, [NotNull] string tagIdentifier)
            : this(tagInfo, tagIdentifier, null)
        {
        }

        public Block([NotNull] TagInfo tagInfo, [NotNull] string tagIdentifier, [CanBeNull] byte[] data)
        {
            // The identifier is resolved through the table, and an unknown identifier throws
            // before any field is set. Data goes through the copying setter.
            ushort? tagValue = tagInfo.GetTagValue(tagIdentifier);
            if (tagValue == null)
            {
                throw new ArgumentException("Tag not found. Identifier: " + tagIdentifier, "tagIdentifier");
            }

            TagInfo = tagInfo;
            _TagValue = tagValue.Value;
            Data = data;
        }

        //Only allowed for subblocks. Don't set Data property of subblocks (SymelorFileInterpreter)
        public void AddSubBlock(Block subBlock)
        {
            // A null child is ignored without an error.
            if (subBlock == null)
                return;

            // Only the first child creates the list and clears Data, so from then on the block is
            // written from its children. Later calls leave Data alone.
            if (SubBlocks == null)
            {
                SubBlocks = new List<Block>();
                Data = null;
            }

            SubBlocks.Add(subBlock);
            // Setting Parent puts this block's tag value into the child's TagPath, which changes
            // the child's Tag lookup.
            subBlock.Parent = this;
        }

        /// <summary>
        /// Returns null when the tag path has no row in the table.
        /// </summary>
        public override string ToString() => TagIdentifier;
    }
}

/*
 * Represents the root of a block tree, that is, a whole file. Its children are laid out with the
 * header first, the footer last and the root blocks between them. The root has no tag of its own:
 * TagValue throws, TagValueAsString is empty and TotalLength equals Length. As a result the parser
 * writes no framing words for it.
 */
using System;
using System.Collections.ObjectModel;

namespace Symelor.Garlenor.FileHandler
{
    internal class SymelorFile : Block
    {
        public Block Header => SubBlocksProtected != null && SubBlocksProtected.Count > 0
                               ? SubBlocksProtected[0]
                               : null;

        public Collection<Block> RootBlocks
        {
            get
            {
                // Needs at least three children, because the first is the header and the last is
                // the footer. With 5 children it returns indices 1 to 3. With fewer than three it
                // returns null, not an empty collection.
                if (SubBlocksProtected != null && SubBlocksProtected.Count > 2)
                {
                    var rootBlocks = new Collection<Block>();
                    for (var i = 1; i < SubBlocksProtected.Count - 1; i++)
                    {
                        rootBlocks.Add(SubBlocksProtected[i]);
                    }

                    return rootBlocks;
                }

                return null;
            }
        }

        /// <summary>
        /// Needs at least two children, so a single child counts only as the Header.
        /// </summary>
        public Block Footer => SubBlocksProtected != null && SubBlocksProtected.Count > 1
                               ? SubBlocksProtected[SubBlocksProtected.Count - 1]
                               : null;

        public override uint TotalLength => Length;

        /// <summary>
        /// Block.TagPath stops before the root, so tag lookups never reach this getter.
        /// </summary>
        public override ushort TagValue => throw new NotSupportedException("SymelorFile does not have a Tag");

        public override string TagValueAsString => string.Empty;

        public override bool IsDataBlock => false;

        public SymelorFile(TagInfo tagInfo)
            : base(tagInfo)
        {
        }
    }
}

using System;
using System.Collections;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Shared.Diagnostics;
using System.Reflection;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of BlockElementList instances.
    /// BlockElementList is a class that corresponds to an block on card.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    internal class BlockElementListCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // P R O P E R T I E S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Returns the block length in bytes.
        /// </summary>
        public int BinaryDataLength
        {
            get
            {
                // Sum of each block's BinaryBlockLength; 0 for an empty collection.
                int darLaenge = 0;
                foreach (BlockElementList m_sBlk in InnerList)
                {
                    darLaenge += m_sBlk.BinaryBlockLength;
                }

                return darLaenge;
            }
        }

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new BlockElementListCollection instance.
        /// </summary>
        public BlockElementListCollection()
        {
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Pack the collection.
        /// </summary>
        /// <returns>A byte array that corresponds to the blocks on card.</returns>
        public byte[] GetBinaryData(bool addHash)
        {
            //get length of array
            ushort daLaenge = (ushort)BinaryDataLength;
            // darAusgabe stays null on the empty path, so callers must handle a null result.
            byte[] darAusgabe = null;
            int start = 0;

            byte[] arPartial = null;

            // Any exception while packing is logged (only when logging is on) and rethrown, so the
            // caller never gets a partly filled array.
            try
            {
                // An empty collection, or blocks whose lengths add up to 0, yield null, not an
                // empty array.
                if (daLaenge == 0)
                {
                    return null;
                }

                //make array
                darAusgabe = new byte[daLaenge];

                //put every BlockElement to respectives BlockElementList to the output
                foreach (BlockElementList m_sBlk in InnerList)
                {
                    // Blocks are packed in list order and written back to back; start is passed by
                    // reference so the write position carries over to the next block.
                    arPartial = m_sBlk.GetBinaryData(false);
                    // A block that packs to null contributes no bytes and does not move the write
                    // position.
                    if (arPartial != null)
                    {
                        SystemLib.ArrayToArray(darAusgabe, ref start, arPartial);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
                throw;
            }

            //finish with the outputarry
            return darAusgabe;
        } //--- End of sub GetBinaryData ---

        /// <summary>
        /// Appends a block to the collection.
        /// </summary>
        /// <param name="p">The block appended.</param>
        public void Add(BlockElementList p)
        {
            // No tag check here: several blocks with the same tag can coexist. AddUnique and
            // InsertUnique are the replacing variants.
            InnerList.Add(p);
        }

        /// <summary>
        /// Appends a block to the collection, where the block
        /// replaces any existing block of the same type.
        /// </summary>
        /// <param name="p">The block to be appended.</param>
        public void AddUnique(BlockElementList p)
        {
            //find and remove blocks with same tag:
            int i = 0;
            BlockElementList b;
            for (i = InnerList.Count - 1; i >= 0; i--)
            {
                b = this.InnerList[i] as BlockElementList;
                if (b.Tag == p.Tag)
                {
                    this.InnerList.Remove(b);
                }
            }
            // The new block always goes to the end, whatever position the replaced block had.
            InnerList.Add(p);
        }

        /// <summary>
        /// Inserts a block at a specific position, where the block replaces
        /// any existing block of the same type.
        /// </summary>
        /// <param name="p">The block to be inserted.</param>
        /// <param name="position">The position where to insert the block.</param>
        public void InsertUnique(BlockElementList p, int position)
        {
            //find and remove blocks with same tag:
            int i = 0;
            for (i = 0; i < InnerList.Count; i++)
            {
                // Only the first block with the same tag is removed here.
                if ((this.InnerList[i] as BlockElementList).Tag == p.Tag)
                {
                    //remove item without dispose
                    this.InnerList.RemoveAt(i);
                    break;
                }
            }
            // position refers to the list after the removal, so it may point one slot earlier than
            // before; a position greater than Count throws ArgumentOutOfRangeException.
            InnerList.Insert(position, p);
        }

        /// <summary>
        /// Removes a block from the collection.
        /// </summary>
        /// <param name="p">The block to be removed.</param>
        public void Remove(BlockElementList p)
        {
            InnerList.Remove(p);
        }

        /// <summary>
        /// Removes a block from the collection.
        /// </summary>
        /// <param name="tag">The block to be removed.</param>
        public void Remove(ushort tag)
        {
            int i = 0;
            // Walks backwards so that RemoveAt does not shift items not yet visited; every block
            // with the tag is removed.
            for (i = InnerList.Count - 1; i >= 0; i--)
            {
                if ((this.InnerList[i] as BlockElementList).Tag == tag)
                {
                    InnerList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Searches the collection to determine if a BlockElementList already exisits.
        /// </summary>
        /// <param name="p">The block to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(BlockElementList p)
        {
            // Matches by Equals, not by tag; use the tag-based methods to find a block of a given
            // type.
            return InnerList.Contains(p);
        }

    } //--- End of class BlockElementListCollection ---
} //--- End of namespace ---

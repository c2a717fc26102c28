/*
 * Holds one 16-byte block of a classic card: its number, its ClassicBlockType and its data bytes.
 * The data setter accepts only a full block, and the copy constructor gives the copy its own data
 * list.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicBlock
    {
        public const byte BlockSize = 16;

        private byte _BlockNumber;

        private ClassicBlockType _BlockType;

        /// <summary>
        /// Starts empty, so a block built by either of the first two constructors has no data until
        /// BlockData is assigned.
        /// </summary>
        private List<byte> _BlockData = new List<byte>();

        public byte BlockNumber
        {
            get
            {
                return _BlockNumber;
            }
            set
            {
                _BlockNumber = value;
            }
        }

        public List<byte> BlockData
        {
            get
            {
                // The live list is returned, so callers can change its contents or its length
                // without passing the 16-byte check in the setter.
                return _BlockData;
            }
            set
            {
                // A null value fails here with a NullReferenceException rather than the range
                // exception.
                if (value.Count != BlockSize)
                {
                    throw new ArgumentOutOfRangeException("value", "Length of array must be 16 Bytes");
                }
                _BlockData = value;
            }
        }

        public ClassicBlockType ClassicBlockType
        {
            get
            {
                return _BlockType;
            }
            set
            {
                _BlockType = value;
            }
        }

        public ClassicBlock()
        {
        }

        public ClassicBlock(byte blockNumber, ClassicBlockType blockType)
        {
            _BlockNumber = blockNumber;
            _BlockType = blockType;
        }

        /// <summary>
        /// The new block gets its own copy of the source's data list. The block type is
        /// copied as well.
        /// </summary>
        public ClassicBlock(ClassicBlock source)
        {
            _BlockNumber = source.BlockNumber;
            _BlockType = source.ClassicBlockType;
            _BlockData = new List<byte>(source.BlockData);
        }
    }
}

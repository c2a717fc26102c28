/*
 * Provides the tagged binary framing shared by file blocks. Each BlockElement holds one complete
 * record: start tag, payload length in 16-bit words, payload padded to even length, and end tag,
 * so every record costs 6 bytes on top of its payload. BlockElementList collects elements under
 * one outer tag, and GetBinaryData wraps their joined bytes in the same kind of frame. BlockBase
 * owns one such list: the data constructor keeps the raw bytes, StreamToProperties splits them
 * into elements through GetNextBlock, and subclasses read their values from those elements and
 * rebuild them before BinaryData serializes. BlockBase also supplies SHA1 hex hashing and string
 * helpers for building XML text.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.Kabafile
{
    abstract internal class BlockBase : Definitions
    {
        #region Variables
        internal static byte[] _Salt;
        /// <summary>
        /// Raw bytes given to the data constructor; null for blocks built from scratch, which
        /// therefore have nothing for StreamToProperties to read.
        /// </summary>
        protected byte[] _BinaryData;
        protected BlockElementList _BlockElementList;
        private const string _NullHash = "da39a3ee5e6b4b0d3255bfef95601890afd80709";
        /// <summary>
        /// Value held by subclasses that cache their hash, until they compute one.
        /// </summary>
        protected string _DataHash = "00";
        /// <summary>
        /// Text buffer for the XML helpers; OpenXMLBlock resets it and every other helper appends
        /// to it.
        /// </summary>
        protected String _BlockXML;
        #endregion Variables
        #region Properties
        #region BinaryData
        public virtual byte[] BinaryData
        {
            get
            {
                // Serializes every element in list order under the list's tag, or returns null
                // when the list holds no bytes.
                return _BlockElementList.GetBinaryData(false);
            }
        }
        #endregion BinaryData
        #region DataHash
        internal virtual string DataHash
        {
            get
            {
                // The default hash comes from the ToString text, not from the data; subclasses
                // override it when their content must count.
                return CreateHash(this.ToString());
            }
        }
        #endregion DataHash
        #endregion Properties
        #region Methods
        internal BlockBase(ushort tag, byte[] data)
        {
            _BinaryData = data;
            _BlockElementList = new BlockElementList(tag);
        }

        internal BlockBase(ushort tag)
        {
            _BinaryData = null;
            _BlockElementList = new BlockElementList(tag);
        }

        protected BlockBase()
        {
        }

        /// <summary>
        /// Returns 40 uppercase hex characters from the 20-byte SHA1 digest, or the fixed _NullHash
        /// text for null input.
        /// </summary>
        protected String CreateHash(byte[] data)
        {
            if (data == null)
            {
                return _NullHash;
            }

            // Create a new instance of the SHA1 object to create a hash value.
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            Byte[] tmpHash = sha.ComputeHash(data, 0, data.Length);

            String hashHexString = "";
            foreach (Byte b in tmpHash)
            {
                hashHexString += b.ToString("X2");
            }

            return hashHexString;
        }

        protected String CreateHash(String name)
        {
            if (name == null)
            {
                return _NullHash;
            }

            // Each char is narrowed to one byte, and Convert.ToByte throws OverflowException for
            // any char above 255. Example: "AB" hashes the two bytes 0x41 0x42.
            byte[] nameBytes = new byte[name.Length];
            for (int i = 0; i < name.Length; i++)
            {
                nameBytes[i] = Convert.ToByte(name[i]);
            }

            // Create a new instance of the SHA1 object to create a hash value.
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            Byte[] tmpHash = sha.ComputeHash(nameBytes, 0, nameBytes.Length);

            String hashHexString = "";
            foreach (Byte b in tmpHash)
            {
                hashHexString += b.ToString("X2");
            }

            return hashHexString;
        }

        internal virtual void Merge(BlockBase block)
        {
            // Only blocks of exactly the same runtime type may merge. For same-typed blocks this
            // base version returns without changing anything, so the merging itself is left to
            // overrides.
            if (this.GetType() != block.GetType())
            {
                throw new ArgumentException("Different Blocks can not be merged: " + this.GetType().ToString() + " vs. " + block.GetType().ToString());
            }
            //do nothing in case of same type!
        }


        protected virtual void StreamToProperties()
        {
            int i = 0;
            // Reads records back to back until the input ends; a truncated tail surfaces as a
            // FileException from GetNextBlock.
            while (i < _BinaryData.Length)
            {
                BlockElement NextBlock = GetNextBlock(_BinaryData, ref i);
                _BlockElementList.Add(NextBlock);
            }
        }

        protected BlockElement GetNextBlock(byte[] data, ref int index)
        {
            UInt16 SBlockTag, EBlockTag, length;
            byte[] BlockData;
            try
            {
                SBlockTag = SystemLib.ArrayToUShort(data, ref index);
                length = SystemLib.ArrayToUShort(data, ref index);
                // The length counts 16-bit words, so the payload in bytes is twice that. Example:
                // a length of 3 reads a 6-byte payload, and the whole record spans 12 bytes.
                BlockData = SystemLib.ArrayToArray(data, ref index, length * 2);
                EBlockTag = SystemLib.ArrayToUShort(data, ref index);
            }
            catch
            {
                // Any read that fails, such as one past the end of data, becomes a StreamError
                // FileException, and the block's ToString text goes into the message.
                throw new FileException("Start and Endtag do not match: " + this.ToString(), FileException.ExceptionReason.StreamError);
            }
            // The end tag must repeat the start tag; a mismatch is reported with both tag values.
            if (SBlockTag != EBlockTag)
            {
                throw new FileException("Start and Endtag do not match: " + this.ToString(), SBlockTag, EBlockTag);
            }
            // The element is rebuilt with the constructor that frames a payload, so its Data again
            // holds both tags and the length word.
            return new BlockElement(SBlockTag, BlockData);
        }

        protected void OpenXMLBlock(string block)
        {
            // Starts a new document and discards any earlier text.
            _BlockXML = "<" + block + ">" + Environment.NewLine;
        }

        protected void CloseXMLBlock(string block)
        {
            _BlockXML = _BlockXML + "</" + block + ">" + Environment.NewLine;
        }

        // Starting tag and open for arguments
        protected void AddXMLBlockAttrib(string block)
        {
            // Leaves the tag open with a trailing space, ready for AddXMLAttribute;
            // CloseXMLBlockAttrib then closes it with ">".
            _BlockXML = _BlockXML + "<" + block + " ";
        }
        protected void CloseXMLBlockAttrib()
        {
            // Trim removes the trailing space left after the last attribute, along with any
            // leading whitespace in the buffer.
            _BlockXML = _BlockXML.Trim() + ">" + Environment.NewLine;
        }
        // Tag with no XMLblock used
        protected void OpenXMLTag(string tag)
        {
            // Example: OpenXMLTag("Door"), then AddXMLAttribute("id", "3"), then CloseXMLTag()
            // append <Door id="3"/> and a newline.
            _BlockXML = _BlockXML + "<" + tag + " ";
        }
        protected void AddXMLAttribute(string attribName, string val)
        {
            _BlockXML = _BlockXML + attribName + "=\"" + val + "\" ";
        }
        protected void CloseXMLTag()
        {
            _BlockXML = _BlockXML.Trim() + "/>" + Environment.NewLine;
        }
        #endregion Methods

    }

    /// <summary>
    /// One framed record: _Data always includes the 6 framing bytes, and every accessor relies on
    /// these fixed offsets.
    /// </summary>
    internal class BlockElement
    {
        private const ushort TagOverhead = 6;
        private byte[] _Data;
        #region Properties
        public ushort Tag
        {
            get
            {
                int _index = 0;
                // The tag is read from the first two bytes on each access rather than stored
                // separately.
                return SystemLib.ArrayToUShort(_Data, ref _index);
            }
        }
        public int Length
        {
            get
            {
                // Full framed length including the 6 overhead bytes; BlockElementList adds these
                // lengths together.
                return _Data.Length;
            }
        }
        public byte[] Data
        {
            get
            {
                return _Data;
            }
        }
        internal void GetVal(ref String val)
        {
            int i = 0;
            // The payload starts at offset 4 and ends 2 bytes before the end tag, and each byte
            // becomes one char.
            char[] charVal = new char[_Data.Length - 6];
            char[] trimVal = new char[1];
            for (i = 4; i < _Data.Length - 2; i++)
            {
                charVal[i - 4] = (char)_Data[i];
            }
            val = new string(charVal);
            // trimVal holds a single '\0', so the zero padding added for odd lengths is trimmed
            // off.
            val = val.TrimEnd(trimVal);
        }
        internal void GetVal(ref byte[] val)
        {
            int i = 0;
            // Copies the payload only, including any pad byte.
            val = new byte[_Data.Length - 6];
            for (i = 4; i < _Data.Length - 2; i++)
            {
                val[i - 4] = _Data[i];
            }
        }
        internal void GetVal(ref ushort val)
        {
            // Reads the first payload word, so the element needs a payload of at least 2 bytes.
            int i = 4;
            val = SystemLib.ArrayToUShort(_Data, ref i);
        }
        internal void GetVal(ref FileActuatorConfig.State val)
        {
            ushort temp = 0;
            GetVal(ref temp);
            // 0 maps to Off and 1 maps to On; any other value means DoNotChange.
            if (temp == 0)
            {
                val = FileActuatorConfig.State.Off;
            }
            else if (temp == 1)
            {
                val = FileActuatorConfig.State.On;
            }
            else
            {
                val = FileActuatorConfig.State.DoNotChange;
            }
        }
        internal void GetVal(ref uint val)
        {
            int i = 4;
            val = SystemLib.ArrayToUInt(_Data, ref i);
        }
        #endregion Properties
        #region Methods
        public BlockElement(byte[] data)
        {
            _Data = data;
        }
        public BlockElement(ushort tag, String val)
        {
            int i = 0;
            // An odd-length string gets a '\0' so that its length fits whole words. Example: "abc"
            // becomes "abc\0", which gives a length word of 2 and a 10-byte element, since the
            // buffer reserves one byte per char.
            if (val.Length % 2 == 1)
            {
                val += "\0";
            }
            _Data = new byte[val.Length + TagOverhead];
            SystemLib.UShortToArray(_Data, ref i, tag);
            SystemLib.UShortToArray(_Data, ref i, (ushort)(val.Length / 2));
            SystemLib.StringToArray(_Data, ref i, val);
            SystemLib.UShortToArray(_Data, ref i, tag);
        }
        public BlockElement(ushort tag)
        {
            int i = 0;
            // Empty payload: the length word is 0 and the element is 6 bytes in total.
            _Data = new byte[TagOverhead];
            SystemLib.UShortToArray(_Data, ref i, tag);
            SystemLib.UShortToArray(_Data, ref i, 0);
            SystemLib.UShortToArray(_Data, ref i, tag);
        }
        public BlockElement(ushort tag, ushort val)
        {
            int i = 0;
            _Data = new byte[2 + TagOverhead];
            SystemLib.UShortToArray(_Data, ref i, tag);
            // Length word 1, for a single 16-bit value.
            SystemLib.UShortToArray(_Data, ref i, 1);
            SystemLib.UShortToArray(_Data, ref i, val);
            SystemLib.UShortToArray(_Data, ref i, tag);
        }
        public BlockElement(ushort tag, uint val)
        {
            int i = 0;
            _Data = new byte[4 + TagOverhead];
            SystemLib.UShortToArray(_Data, ref i, tag);
            // Length word 2, because the uint fills two words.
            SystemLib.UShortToArray(_Data, ref i, 2);
            SystemLib.UIntToArray(_Data, ref i, val);
            SystemLib.UShortToArray(_Data, ref i, tag);
        }

        public BlockElement(ushort tag, byte[] val)
        {
            int i = 0;
            // Odd payloads get one zero byte of padding. Example: 5 bytes give a length word of 3
            // and a 12-byte element.
            _Data = new byte[val.Length + (val.Length % 2) + TagOverhead];
            SystemLib.UShortToArray(_Data, ref i, tag);
            SystemLib.UShortToArray(_Data, ref i, (ushort)((val.Length + val.Length % 2) / 2));
            SystemLib.ArrayToArray(_Data, ref i, val);
            if (val.Length % 2 > 0)
            {
                _Data[i] = 0;
                i++;
            }
            SystemLib.UShortToArray(_Data, ref i, tag);
        }

        #endregion Methods
    }

    /// <summary>
    /// Ordered elements under one outer tag; several elements may share a tag unless they are added
    /// through AddUnique or InsertUnique.
    /// </summary>
    internal class BlockElementList : System.Collections.CollectionBase
    {
        #region Variables
        private ushort _Tag;
        #endregion Variables
        #region Properties
        public int BinaryDataLength
        {
            get
            {
                int length = 0;
                //Iterate through each block element
                foreach (BlockElement be in this.InnerList)
                {
                    length += be.Length;
                }
                return length;
            }
        }
        public int BinaryBlockLength
        {
            get
            {
                // Size of the framed output of GetBinaryData: the element bytes plus 6 framing
                // bytes.
                return (this.BinaryDataLength + 6);
            }
        }
        public UInt16 Tag
        {
            get { return _Tag; }
        }
        #endregion Properties
        #region Methods

        public BlockElementList(ushort tag)
        {
            _Tag = tag;
        }

        public byte[] GetBinaryData(bool addHash)
        {
            ushort length = (ushort)this.BinaryDataLength;
            // An empty list serializes to null, not to a bare frame.
            if (length == 0)
            {
                return null;
            }
            byte[] BinaryData = new byte[length + 6];
            int i = 0;
            SystemLib.UShortToArray(BinaryData, ref i, _Tag);
            // Every element length is even, so halving the byte count gives the word count.
            // Example: elements of 8 and 10 bytes give 18 bytes, a length word of 9 and a 24-byte
            // result.
            SystemLib.UShortToArray(BinaryData, ref i, (ushort)(length / 2));
            //Iterate through each block element
            foreach (BlockElement be in this.InnerList)
            {
                SystemLib.ArrayToArray(BinaryData, ref i, be.Data);
            }

            SystemLib.UShortToArray(BinaryData, ref i, _Tag);
            return BinaryData;
        }
        /// <summary>
        /// Add a new Blockelement about the end of the list.
        /// </summary>
        /// <param name="p">BlockElement to be added</param>
        public void Add(BlockElement p)
        {
            this.InnerList.Add(p);
        }
        /// <summary>
        /// Add a new BlockElement of same tag type to list. If element of same tag exists already,
        /// the element will be removed from the list before adding.
        /// </summary>
        /// <param name="p"></param>
        public void AddUnique(BlockElement p)
        {
            int i = 0;
            BlockElement bElem;
            System.Collections.ArrayList toBeRemoved = new System.Collections.ArrayList();
            //locate possible existing element
            for (i = 0; i < InnerList.Count; i++)
            {
                bElem = InnerList[i] as BlockElement;
                if (bElem.Tag == p.Tag)
                {
                    //and remove it
                    toBeRemoved.Add(bElem);
                }
            }
            // Removal waits until the scan ends so that indices stay valid during the scan. Every
            // match is removed, and the new element then goes last.
            foreach (BlockElement item in toBeRemoved)
            {
                InnerList.Remove(item);
            }

            //finally add the new element
            this.InnerList.Add(p);
        }
        /// <summary>
        /// Removes BlockElement of same tag and adds new one to supplied position in list. 
        /// </summary>
        /// <param name="p"></param>
        public void InsertUnique(BlockElement p, int position)
        {
            int i = 0;
            //locate possible existing element
            for (i = 0; i < InnerList.Count; i++)
            {
                // Only the first element with this tag is removed, and position refers to the list
                // after that removal.
                if ((InnerList[i] as BlockElement).Tag == p.Tag)
                {
                    //and remove it
                    InnerList.RemoveAt(i);
                    break;
                }
            }
            InnerList.Insert(position, p);
        }
        /// <summary>
        /// Remove supplied BlockElement from list.
        /// </summary>
        /// <param name="p">BlockElenet to be removed.</param>
        public void Remove(BlockElement p)
        {
            this.InnerList.Remove(p);
        }
        /// <summary>
        /// Removes elements of supplied type from list.
        /// </summary>
        /// <param name="tag">All elements of this type gets removed.</param>
        public void Remove(ushort tag)
        {
            int i = 0;
            // Walks backwards so that RemoveAt does not shift elements that have not been checked
            // yet.
            for (i = InnerList.Count - 1; i >= 0; i--)
            {
                if ((InnerList[i] as BlockElement).Tag == tag)
                {
                    InnerList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Determines whether a BlockElement is in the list.
        /// </summary>
        /// <param name="p">Blocklement to be searched for</param>
        /// <returns><c>true</c> if item is found in list.</returns>
        public bool Contains(BlockElement p)
        {
            return InnerList.Contains(p);
        }
        #endregion Methods
    }
}

using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// modify database entry
    /// </summary>
    internal abstract class PdDbEntry
    {
        #region Flags

        #endregion

        #region Properties

        public ushort HashValue
        {
            get
            {
                // Computed on each read from ComparableElement, so it follows any change of that
                // value.
                return CreateHash(ComparableElement);
            }
        }

        #endregion

        #region Methods abstract

        /// <summary>
        /// (virtual) binary data of a database file
        /// </summary>
        public abstract byte[] BinaryData
        {
            get;
        }

        /// <summary>
        /// Comparable element
        /// </summary>
        public abstract string ComparableElement
        {
            get;
        }

        /// <summary>
        /// root key (, this method must be overrided)
        /// </summary>
        public abstract ushort RootKey
        {
            get;
        }

        /// <summary>
        /// size of entry in bytes
        /// </summary>
        public abstract int EntrySize
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// algorithm to calculate a hash value
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private ushort CreateHash(string text)
        {
            ushort HashValue;
            ulong A = 31415;
            ulong B = 27183;
            ulong R = 65535;
            int k = 0;

            HashValue = 0;
            for (; k < text.Length; k++)
            {
                // Convert.ToByte throws for characters above 255, so ComparableElement must be
                // single-byte text.
                HashValue = (ushort)((A * HashValue + System.Convert.ToByte(text[k])) % R);
                // The multiplier changes for each character, so the same characters in a different
                // order give a different hash.
                A = (ushort)((A * B) % (R - 1));
            }
            // 0 is kept out because the hash file uses 0x0000 as its end marker; an empty string
            // therefore hashes to 1.
            if (HashValue == 0)
            {
                HashValue = 1;
            }
            return HashValue;
        }

        #endregion
        #region Constructors
        protected PdDbEntry()
        {
        }
        #endregion
    }
}

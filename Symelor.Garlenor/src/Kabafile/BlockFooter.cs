using System;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;
namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Footer for .garlenor configuration files.
    /// Contains the hash over the file and the PWD verification
    /// </summary>
    internal class BlockFooter : BlockBase
    {
        #region local variables
        private byte[] _Hash;
        private byte[] _PwdVerification;
        #endregion

        #region properties
        internal byte[] Hash
        {
            get { return this._Hash; }
        }
        internal byte[] PwdVerification
        {
            get { return this._PwdVerification; }
        }
        #endregion

        #region constructors
        public BlockFooter() : base(Definitions.FT_FOOTER)
        {
        }
        public BlockFooter(byte[] data) : base(Definitions.FT_FOOTER, data)
        {
            base.StreamToProperties();
            foreach (BlockElement bElement in this._BlockElementList)
            {
                switch (bElement.Tag)
                {
                    case Definitions.FT_FOOTER_HASH:
                        bElement.GetVal(ref this._Hash);
                        break;
                    case Definitions.FT_FOOTER_PWD_VERIFICATION:
                        bElement.GetVal(ref this._PwdVerification);
                        break;
                    default:
                        SystemDebugLog.WriteLine(">>> Unknown Tag: " + bElement.Tag.ToString("X"));
                        break;
                }
            }
        }
        #endregion

        #region protected methods
        protected override void StreamToProperties()
        {
            base.StreamToProperties();
        }

        #endregion

        /// <summary>
        /// Vergleicht den gelesenen HashWert mit dem errechneten
        /// </summary>
        /// <param name="block"> Block mit HashWert, höchstwahrscheinlich vom File </param>
        /// <exception cref="FileValidationException"> Eine Exception wird geworfen, falls der Inhalt der Datei irgendwie verfälscht ist </exception>
        /// <exception cref="FileValidationException">Tritt auf, wenn der HashWert nicht passt </exception> 
        internal void Verify(BlockFooter block)
        {
            if (block == null)
            {
                throw new FileValidationException();
            }
            //Check Hashwert
            if (block.Hash == null || this.Hash == null || block.Hash.Length != this.Hash.Length || block.Hash.Length == 0)
            {
                throw new FileValidationException();
            }
            for (int i = 0; i < block.Hash.Length; i++)
            {
                if (block.Hash[i] != this.Hash[i])
                {
                    throw new FileValidationException();
                }
            }
        }

    }
}

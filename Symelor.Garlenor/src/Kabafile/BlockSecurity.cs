/*
 * Holds the access validity value (AVC), the security process count (SPC) and a data consistency
 * flag, and converts them to and from tagged elements. AVC and SPC are stored as four-byte values
 * encrypted with a key derived from the default phrase and the block's salt. The flags are stored
 * as ushort 0 or 1. Each value has a companion "set" flag, and BinaryData writes only what has
 * been set, returning null when nothing has. DataHash concatenates per-field hashes in a fixed
 * order.
 */
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Security;
namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Contains security-relevant informations about the file content:
    /// Access-Validity-Period (AVC)
    /// Security-Process-Count (SPC)
    /// </summary>
    internal class BlockSecurity : BlockBase
    {
        private uint _Avc;
        private bool _AvcEnabled;
        /// <summary>
        /// True once AVC or its enable flag has been assigned or loaded. Only then are AVC tags
        /// written or AVC values hashed.
        /// </summary>
        private bool _AvcDataSet;
        private bool _SpcDataSet;

        /// <summary>
        /// The setter limits SPC to its low 24 bits.
        /// </summary>
        private uint _Spc;
        private bool _SpcEnabled;

        private bool _DataConsistency;
        /// <summary>
        /// Separate marker so that "false" and "never set" can be told apart.
        /// </summary>
        private bool _DataConsistencySet;

        #region properties

        public uint Avc
        {
            // Assigning a value also enables AVC.
            set { this._AvcEnabled = true; this._Avc = value; this._AvcDataSet = true; }
            get { return this._Avc; }
        }
        public uint Spc
        {
            // Keeps the low 24 bits and enables SPC. Example: 0x12345678 is stored as 0x00345678.
            set { this._SpcEnabled = true; this._Spc = value & 0x00ffffff; this._SpcDataSet = true; }
            get { return this._Spc; }
        }
        public bool AvcEnabled
        {
            // Marks AVC data as present even when disabling, so an explicit "off" still gets
            // written.
            set { this._AvcEnabled = value; this._AvcDataSet = true; }
            get { return this._AvcEnabled; }
        }
        public bool AvcDataAvailable
        {
            get { return this._AvcDataSet; }
        }
        public bool SpcDataAvailable
        {
            get { return this._SpcDataSet; }
        }

        public  bool DataConsistency
        {
            set { this._DataConsistency = value; this._DataConsistencySet = true; }
            get { return this._DataConsistency; }            
        }   
        public bool DataConsistencySet
        {
            get { return this._DataConsistencySet; }
        }
        #endregion
        /// <summary>
        /// Converts t he data of the oject to a binary stream, which can be written to a bytestream
        /// </summary>
        public override byte[] BinaryData
        {
            get
            {
                // With nothing set, null is returned and no elements are added.
                if (this._AvcDataSet || this._SpcDataSet || this._DataConsistencySet)
                {
                    if (this._AvcEnabled && this._AvcDataSet)
                    {
                        // The value goes into four bytes via SystemLib.UIntToArray and is
                        // encrypted before it is stored.
                        byte[] data = new byte[4];
                        int count = 0;
                        SystemLib.UIntToArray(data, ref count, this._Avc);
                        ErZeQuattro ezq = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
                        byte[] encryptedData = ezq.Crypt(data);
                        this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.AVC_1, encryptedData));
                        this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.AVC_ENABLED_1, (ushort)0x0001));
                    }
                    else if (this._AvcDataSet || this._SpcDataSet)
                    {
                        // When AVC is disabled or absent but AVC or SPC data is present, only the
                        // enable element is written, as 0. A block holding only the consistency
                        // flag gets neither element.
                        this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.AVC_ENABLED_1, (ushort)0x0000));
                    }
                    // SPC has no enable tag of its own. A disabled or unset SPC simply writes no
                    // SPC_1 element.
                    if (this._SpcEnabled && this._SpcDataSet)
                    {
                        byte[] data = new byte[4];
                        int count = 0;
                        SystemLib.UIntToArray(data, ref count, this._Spc);
                        ErZeQuattro ezq = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
                        byte[] encryptedData = ezq.Crypt(data);
                        this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.SPC_1, encryptedData));
                    }
                    if (this._DataConsistencySet)
                    {
                        if (this._DataConsistency)
                        { this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.DATACONSISTENCY_1, (ushort)0x0001)); }
                        else
                        { this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.DATACONSISTENCY_1, (ushort)0x0000)); }
                    }
                    // The elements added above are part of the list by the time the base
                    // serializes it.
                    return base.BinaryData;
                }
                else
                {
                    return null;
                }
            }
        }
        internal override string DataHash
        {
            get 
              {
                string hash;
                if (this.AvcDataAvailable)
                {
                    // Hashes the enable flag as text, then AVC in hex. Example: 255 becomes "FF".
                    hash = this.CreateHash(this.AvcEnabled.ToString());
                    hash += this.CreateHash(this.Avc.ToString("X"));
                }
                else
                {
                    // Without AVC data, the object's ToString() text is hashed instead.
                    hash = this.CreateHash(this.ToString());
                }
                if (this.SpcDataAvailable) 
                {
                    hash += this.CreateHash(this._SpcEnabled.ToString());
                    // SPC hex is padded to at least three digits. Example: 5 becomes "005".
                    hash += this.CreateHash(this.Spc.ToString("X3"));
                }
                   return hash; 
                
            }
        }

        #region constructors
        /// <summary>
        /// erzeugt leeres BlockSecurity object mit BlockTag = 268 (Test)
        /// </summary>
        internal BlockSecurity() : base((ushort)BlockTag.FILE_SECURITY_1)
        {
            this._AvcEnabled = false;
            this._Avc = 0;
        }
        internal BlockSecurity(byte[] data) : base((ushort)BlockTag.FILE_SECURITY_1, data)
        {
            this._AvcEnabled = false;
            this.StreamToProperties();
        }
        #endregion

        #region Protected Methods
        protected override void StreamToProperties()
        {
            base.StreamToProperties();
            ushort temp = 0;
            // One four-byte buffer is reused for both AVC and SPC.
            byte[] value = new byte[4];
            int count = 0;

            foreach (BlockElement b in this._BlockElementList)
            {
                switch(b.Tag)
                {
                    case (ushort)BlockTag.AVC_1:
                        {
                            b.GetVal(ref value);
                            // Going through the setter enables AVC and marks it as set. The
                            // decrypted value then replaces _Avc, and a later AVC_ENABLED_1
                            // element can still switch AVC off.
                            this.Avc = this._Avc;
                            ErZeQuattro ezq = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
                            // Decrypting uses the same Crypt call and key as the encryption in
                            // BinaryData.
                            byte[] decryptedData = ezq.Crypt(value);
                            count = 0;
                            this._Avc = SystemLib.ArrayToUInt(decryptedData, ref count);
                            this._AvcDataSet = true;
                            break;
                        }
                    case (ushort)BlockTag.AVC_ENABLED_1:
                        {
                            b.GetVal(ref temp);
                            // Any non-zero value counts as enabled.
                            if (temp > 0x00)
                            {
                                this.AvcEnabled = true;
                            }
                            else
                            {
                                this.AvcEnabled = false;
                            }
                            this._AvcDataSet = true;
                            break;
                        }
                    case (ushort)BlockTag.SPC_1:
                        {
                            b.GetVal(ref value);
                            // As for AVC, the setter enables SPC. The decoded value is then stored
                            // directly, without the 24-bit mask.
                            this.Spc = this._Spc;
                            ErZeQuattro ezq = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
                            byte[] decryptedData = ezq.Crypt(value);
                            count = 0;
                            this._Spc = SystemLib.ArrayToUInt(decryptedData, ref count);
                            this._SpcDataSet = true;
                            break;
                        }
                    case (ushort)BlockTag.DATACONSISTENCY_1:
                        {
                            b.GetVal(ref temp);
                            // Any non-zero value means true. The setter also marks the flag as
                            // set.
                            this.DataConsistency = temp > 0;
                            break;
                        }
                }
            }
        }
        #endregion
    }
}

/*
 * Holds the header block of a configuration file. Each setter updates the in-memory
 * FileInformation and at once adds, replaces or removes the matching tagged element, so the
 * element list is always ready to serialize. Reading goes the other way: the data constructor lets
 * the base split the bytes into elements, and ExtractBlockData copies each known tag back into
 * FileInformation, the configuration hash, the salt and the login master. The login master is
 * stored encrypted with a key derived from a default phrase and the salt. Flavour must therefore
 * run after either of them changes, and on load the salt element has to come before the LIB_CARD
 * element.
 */
using System;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Security;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Represents the header of a file, which contains basic information about a
    /// BoxLock/ElostarActuator configuration file
    /// </summary>
    internal class BlockHeader : BlockBase
    {
        #region local constants
        /// <summary>
        /// Number of salt bytes. A salt of this length that is all zeros counts as unset, and
        /// Flavour replaces it with a generated one.
        /// </summary>
        internal const int SaltLength = 8;
        #endregion

        #region local variables
        /// <summary>
        /// Backing store for the header values. Setters write into it, and ExtractBlockData fills
        /// it while loading.
        /// </summary>
        protected FileInformation _HeaderInfo;
        /// <summary>
        /// Login master medium. Its raw bytes are encrypted into the LIB_CARD element and hashed by
        /// DataHash.
        /// </summary>
        protected Media _LoginMaster;

        /// <summary>
        /// Hash read from, or assigned to, the CONFIGURATION_CHECK_A_1 element.
        /// </summary>
        private uint _ConfigurationHash;
        /// <summary>
        /// Filled only by SetCalculatedConfigurationHash and kept apart from _ConfigurationHash. It
        /// is never written to the element list.
        /// </summary>
        private uint _CalculatedConfigurationHash;
        #endregion

        #region properties
        /// <summary>
        /// Builds a new PDFileInfo from the current header values on every read. FAT name and size
        /// are deliberately null here.
        /// </summary>
        internal virtual PDFileInfo FileInfo
        {
            get { return new PDFileInfo(this.Keyplan, this.FileType, FullFileName, this.DeviceId, this.Version) {LoginMasterInternal = LoginMaster, FatNameInternal = null, SizeInternal = null, OperatorInternal = this.Operator, ProtectionInternal = this.FileProtection, VirtualMasterInternal = VirtualMaster, ChangedInternal = Changed}; }
        }

        internal Media LoginMaster
        {
            // Re-encrypts the LIB_CARD element immediately, so the stored element always matches
            // the new medium.
            set { this._LoginMaster = value; this.Flavour(); }
            get { return this._LoginMaster; }
        }

        internal uint ConfigurationHash
        {
            get { return this._ConfigurationHash; }
            set
            {
                this._ConfigurationHash = value;
                // Keeps the element in step with the field. The parameterless constructor has
                // already added this tag with value 0.
                this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.CONFIGURATION_CHECK_A_1, this._ConfigurationHash));
            }
        }

        internal uint CalculatedConfigurationHash
        {
            get { return this._CalculatedConfigurationHash; }
        }

        internal enumCRYPTO_TYPE CryptoType
        {
            set
            {
                this._HeaderInfo._CryptoType = value;
                // A zero crypto type is expressed by removing the element, not by writing 0.
                if ((ushort)value != 0)
                {
                    this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.CRYPTO_TYPE_1, (ushort)value));
                }
                else
                {
                    this._BlockElementList.Remove((ushort)BlockTag.CRYPTO_TYPE_1);
                }
            }
            get { return this._HeaderInfo.CryptoType; }
        }

        /// <summary>
        /// Salt, mit welchem das File verschlüsselt wird
        /// </summary>
        internal byte[] Salt
        {
            // Changing the salt re-encrypts the login master. Assigning null or eight zero bytes
            // makes Flavour generate a new salt instead.
            set { _Salt = value; this.Flavour(); }
            get { return _Salt; }
        }

        internal string Operator
        {
            set
            {
                this._HeaderInfo._Operator = value;
                // Null drops the COMPANY element rather than storing an empty value.
                if (value == null)
                {
                    this._BlockElementList.Remove((ushort)BlockTag.COMPANY);
                }
                else
                {
                    this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.COMPANY, value));
                }
            }
            get { return this._HeaderInfo.Operator; }
        }

        internal enumFILETYPE FileType
        {
            set
            {
                this._HeaderInfo._FileType = value;
                this._BlockElementList.InsertUnique(new BlockElement((ushort)BlockTag.FILETYPE_1, (ushort)value), 0);   //Tag am Anfang nach LIB-Card
            }
            get { return this._HeaderInfo.FileType; }
        }

        public enumVIRTUAL_MASTER VirtualMaster
        {
            set
            {
                this._HeaderInfo.VirtualMasterInternal = value;
                // Zero removes VIRTUAL_MASTER_3 from the list instead of storing 0.
                if ((ushort)value != 0)
                {
                    this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.VIRTUAL_MASTER_3, (ushort)value));
                }
                else
                {
                    this._BlockElementList.Remove((ushort)BlockTag.VIRTUAL_MASTER_3);
                }
            }
            get { return this._HeaderInfo.VirtualMaster; }
        }
        internal DateTime Changed
        {
            set
            {
                // The element text uses the dd.MM.yy HH:mm:ss pattern, which ExtractBlockData
                // parses back with the de-DE culture.
                string time = string.Format("{0:dd.MM.yy HH:mm:ss}", DateTime.Now);
                this._HeaderInfo._Changed = value;
                this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.FILE_CHANGED_1, time));
            }
            get { return this._HeaderInfo.Changed; }
        }

        internal enumFILE_PROTECTION FileProtection
        {
            set
            {
                this._HeaderInfo.FileProtectionInternal = value;
                // Zero protection removes FILE_PROTECTION_1 instead of storing 0.
                if ((ushort)value != 0)
                {
                    this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.FILE_PROTECTION_1, (ushort)value));
                }
                else
                {
                    this._BlockElementList.Remove((ushort)BlockTag.FILE_PROTECTION_1);
                }
            }
            get { return this._HeaderInfo.FileProtection; }
        }

        internal string FullFileName
        {
            set { this._HeaderInfo._FullFileName = value; this._BlockElementList.InsertUnique(new BlockElement((ushort)BlockTag.FULL_FILE_NAME_1, value), 0); } //Tag am Anfang nach LIB-Card
            get { return this._HeaderInfo.FullFileName; }
        }

        /// <summary>
        /// Derives a 32-bit value from the first eight hex characters of CreateHash(data), read
        /// big-endian. A hash shorter than eight characters makes Substring throw, and non-hex
        /// characters make Convert.ToUInt32 throw.
        /// </summary>
        internal void SetCalculatedConfigurationHash(string data)
        {
            string hashString = this.CreateHash(data);
            uint count = 0;

            for (int i = 0; i < 4; i++)
            {
                // Each hex pair is shifted into place, highest byte first. Example: a hash
                // starting "1A2B3C4D" gives 0x1A*2^24 + 0x2B*2^16 + 0x3C*2^8 + 0x4D = 0x1A2B3C4D.
                count += Convert.ToUInt32(hashString.Substring(i * 2, 2), 16) * (uint)Math.Pow(2, (double)(8 * (3 - i)));
            }
            this._CalculatedConfigurationHash = count;
        }

        internal DeviceId DeviceId
        {
            // Packs the device into the low byte and the current Version into the high byte of one
            // ushort. Version does the same from the other side, so each setter rebuilds the whole
            // DEVICE_ID_1 value from its new half plus the stored other half. Example: device byte
            // 0x05 with version 2 gives 0x0205. A version of 256 or more overflows
            // Convert.ToUInt16.
            set { this._HeaderInfo._DeviceId = value; this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.DEVICE_ID_1, Convert.ToUInt16((byte)value + 256 * this._HeaderInfo.Version))); }
            get { return this._HeaderInfo.DeviceId; }
        }

        internal int Version
        {
            // Same packing as DeviceId, with the device byte taken from the stored header info.
            set { this._HeaderInfo.VersionInternal = value; this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.DEVICE_ID_1, Convert.ToUInt16(value * 256 + (byte)this._HeaderInfo.DeviceId))); }
            get { return this._HeaderInfo.Version; }
        }

        /// <summary>
        /// Name being shown in the header at the starting screen
        /// </summary> 
        internal string Keyplan
        {
            set { this._HeaderInfo._Keyplan = value; this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.KEYPLAN_1, value)); }
            get { return this._HeaderInfo.Keyplan; }
        }

        /// <summary>
        /// Contains all the data stored in the blockheader
        /// Don't use this within inherited classes for updating header data, since instance
        /// is a copy of the data stored in this block. Properties of the block are more appropriate
        /// for data updates
        /// </summary>
        internal FileInformation FileHeaderInfo
        {
            get { return this._HeaderInfo; }
        }
        #endregion

        internal override string DataHash
        {
            get
            {
                // Hashes the unencrypted login master bytes, so the result does not depend on the
                // salt.
                return this.CreateHash(this.LoginMaster.LoginMasterFileArray);
            }
        }

        #region constructors
        internal BlockHeader(byte[] data) : base((ushort)BlockTag.FILE_STARTTAG, data)
        {
            // Header info and login master must exist before StreamToProperties runs, because
            // ExtractBlockData writes into both.
            this._HeaderInfo = new FileInformation();
            this._LoginMaster = new Media();
            this.StreamToProperties();
        }

        internal BlockHeader() : base((ushort)BlockTag.FILE_STARTTAG)
        {
            // Eight zero bytes count as unset, so the first call to Flavour generates a real salt.
            _Salt = new byte[SaltLength];
            this._LoginMaster = new Media();
            this._HeaderInfo = new FileInformation();
            // Guarantees that a newly built header carries a configuration check element, starting
            // at 0.
            this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.CONFIGURATION_CHECK_A_1, this._ConfigurationHash));
        }
        #endregion

        #region public methods
        /// <summary>
        /// Erzeugt Salt, verschlüsselt die LiB-Card...
        /// </summary>
        internal void Flavour()
        {
            // A null or all-zero salt is replaced by a generated one. A salt assigned by the
            // caller or read from a file is kept.
            if (_Salt == null || _Salt.ConsistsOfZeros(SaltLength))
            {
                _Salt = ErZeQuattro.GenerateSalt();
            }
            // The salt goes to the front of the list, so it is read before LIB_CARD when the block
            // is parsed again.
            this._BlockElementList.InsertUnique(new BlockElement((ushort)BlockTag.LIB_CARD_SALT_3, _Salt), 0);   //Tag am Anfang
            // The key comes from the default phrase and the salt. ExtractBlockData derives the
            // same key to decode this element.
            ErZeQuattro ez = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
            byte[] crypted = ez.Crypt(this._LoginMaster.LoginMasterFileArray);
            this._BlockElementList.AddUnique(new BlockElement((ushort)BlockTag.LIB_CARD, crypted));
        }
        #endregion

        #region protected methods
        protected override void StreamToProperties()
        {
            // The base splits the data into elements first. Each element is then mapped into
            // fields in list order, so later elements see values set by earlier ones.
            base.StreamToProperties();

            foreach (BlockElement db in this._BlockElementList)
            {
                this.ExtractBlockData(db);
            }
        }
        protected void ExtractBlockData(BlockElement db)
        {
            string serviceTag = "";
            ushort temp = 0;
            uint value = 0;

            byte[] card = null;
            DateTime date;

            byte[] loginMasterArray, uidArray;
            int count;
            Media.MediaTechnology mediaTechnology;

            switch (db.Tag)
            {
                case (ushort)BlockTag.CRYPTO_TYPE_1:
                    db.GetVal(ref temp);
                    this._HeaderInfo._CryptoType = (enumCRYPTO_TYPE)temp;
                    break;
                case (ushort)BlockTag.COMPANY:
                    db.GetVal(ref this._HeaderInfo._Operator);
                    break;
                case (ushort)BlockTag.FILETYPE_1:
                    db.GetVal(ref temp);
                    this._HeaderInfo._FileType = (enumFILETYPE)temp;
                    break;
                case (ushort)BlockTag.VIRTUAL_MASTER_3:
#pragma warning disable CS0618 // Typ oder from ist veraltet
                    db.GetVal(ref temp); this._HeaderInfo.VirtualMasterInternal = (enumVIRTUAL_MASTER)temp;
#pragma warning restore CS0618 // Typ oder from ist veraltet
                    break;
                case (ushort)BlockTag.FILE_CHANGED_1:
                    // Seit FW 1.80 wird das Datum als String übermittelt
                    db.GetVal(ref serviceTag);
                    // The text is parsed with the de-DE culture. Unparsable text yields
                    // DateTime.MinValue rather than an exception.
                    if (DateTime.TryParse(serviceTag, new System.Globalization.CultureInfo("de-DE", true), System.Globalization.DateTimeStyles.None, out date))
                    {
                        this._HeaderInfo._Changed = date;
                    }
                    else
                    {
                        this._HeaderInfo._Changed = DateTime.MinValue;
                    }
                    break;
                case (ushort)BlockTag.KEYPLAN_1:
                    db.GetVal(ref this._HeaderInfo._Keyplan);
                    break;
                case (ushort)BlockTag.FILE_PROTECTION_1:
                    db.GetVal(ref temp);
                    this._HeaderInfo.FileProtectionInternal = (enumFILE_PROTECTION)temp;
                    break;
                case (ushort)BlockTag.FULL_FILE_NAME_1:
                    db.GetVal(ref this._HeaderInfo._FullFileName);
                    break;
                case (ushort)BlockTag.DEVICE_ID_1:
                    {
                        db.GetVal(ref temp);
                        // The low byte is the device and the high byte is the version. Example:
                        // 0x0205 gives device 5 and version 2.
                        this._HeaderInfo._DeviceId = (DeviceId)(temp & 0xFF);
                        this._HeaderInfo.VersionInternal = (temp & 0xFF00) >> 8;
                        break;
                    }
                case (ushort)BlockTag.CONFIGURATION_CHECK_A_1:
                    {
                        db.GetVal(ref value);
                        this._ConfigurationHash = value;
                        // The loaded value goes to both the field and the header info, so
                        // ConfigurationHash and the file info report the same number.
                        this._HeaderInfo.ConfigurationHashInternal = value;
                        break;
                    }
                case (ushort)BlockTag.LIB_CARD_SALT_3:
                    {
                        _Salt = new byte[SaltLength];
                        db.GetVal(ref _Salt);
                        break;
                    }
                case (ushort)BlockTag.LIB_CARD:
                    {
                        card = new byte[6];
                        db.GetVal(ref card);
                        // Decoding uses the same Crypt call and the same salt-derived key that
                        // Flavour used to encrypt. If LIB_CARD_SALT_3 has not been read yet,
                        // whatever salt is current is used.
                        ErZeQuattro ez = new ErZeQuattro(ErZeQuattro.GetKey(ErZeQuattro.GetDefaultPhrase(), _Salt));
                        loginMasterArray = ez.Crypt(card); //card enthält 7 Bytes, letztes Bytes sind Dummy
                        // Index 0 is later used as the media type. The UID is read from index 1,
                        // and the technology byte directly after the UID.
                        count = 1; //1st data item is UID length, will be skipped
                        uidArray = SystemLib.ArrayToArray(loginMasterArray, ref count, 4); //Eigentliche UID: 4 Bytes, siehe Anpassung unten in Media-Constructor
                        mediaTechnology = (Media.MediaTechnology)SystemLib.ArrayToByte(loginMasterArray, ref count);
                        // Elostar media keep only the first three of the four UID bytes.
                        if (mediaTechnology == Media.MediaTechnology.Elostar)
                        {
                            count = 0;
                            uidArray = SystemLib.ArrayToArray(uidArray, ref count, 3);
                        }
                        Uid uid = new Uid(uidArray);
                        this._LoginMaster = new Media((Media.MediaTypes)loginMasterArray[0], new Uid(uidArray), mediaTechnology);
                        break;
                    }
                case (ushort)BlockTag.FAT_NAME:
                    db.GetVal(ref serviceTag); this._HeaderInfo.FatNameInternal = serviceTag;
                    break;
                case (ushort)BlockTag.FILE_SIZE:
                    db.GetVal(ref value); this._HeaderInfo.FileSizeInternal = value;
                    break;
                default:
                    // Unknown tags are logged and ignored, so the remaining elements still load.
                    SystemDebugLog.WriteLine(">>> Unknown Tag: " + db.Tag.ToString("X"));
                    break;
            }
        }

        #endregion
    }
}

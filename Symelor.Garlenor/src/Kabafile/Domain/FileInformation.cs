using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// container class for file information as used in smartcom interface
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// the version number of the binary format used
        /// </summary>
        private Int32 _Version = 1;

        /// <summary>
        /// reports if the file is encrypted
        /// </summary>
        internal Definitions.enumCRYPTO_TYPE _CryptoType;

        /// <summary>
        /// holds the operator name
        /// </summary>
        internal string _Operator;

        /// <summary>
        /// defines the file type
        /// </summary>
        internal Definitions.enumFILETYPE _FileType;

        /// <summary>
        /// stores the last change date/time
        /// </summary>
        internal DateTime _Changed;

        /// <summary>
        /// Filled only through FileProtectionInternal, while the public FileProtection property can
        /// only read it.
        /// </summary>
        private Definitions.enumFILE_PROTECTION _FileProtection;

        private Definitions.enumVIRTUAL_MASTER _VirtualMaster;

        /// <summary>
        /// the file name in the file system
        /// </summary>
        internal string _FullFileName;

        internal string _Keyplan;

        internal DeviceId _DeviceId;

        /// <summary>
        /// the version number of the binary format used
        /// </summary>
        internal Int32 VersionInternal
        {
            get { return this._Version; }
            set { this._Version = value; }
        }

        internal Definitions.enumFILE_PROTECTION FileProtectionInternal
        {
            get { return _FileProtection; }
            set { _FileProtection = value; }
        }

        internal Definitions.enumVIRTUAL_MASTER VirtualMasterInternal
        {
            get { return _VirtualMaster; }
            set { _VirtualMaster = value; }
        }

        /// <summary>
        /// defines if the file is encrypted
        /// </summary>
        public Definitions.enumCRYPTO_TYPE CryptoType
        {
            get { return this._CryptoType; }
        }

        /// <summary>
        /// the version number of the binary format used
        /// </summary>
        public Int32 Version
        {
            get { return _Version; }
        }

        /// <summary>
        /// holds the operator name
        /// </summary>
        public string Operator
        {
            get { return _Operator; }
        }

        /// <summary>
        /// defines the file type
        /// </summary>
        public Definitions.enumFILETYPE FileType
        {
            get { return _FileType; }
        }

        /// <summary>
        /// stores the last change date/time
        /// </summary>
        public DateTime Changed
        {
            get { return this._Changed; }
        }

        /// <summary>
        /// get the file protection indicator
        /// </summary>
        public Definitions.enumFILE_PROTECTION FileProtection
        {
            get
            {
                return _FileProtection;
            }
        }

        /// <summary>
        /// get the virtual master indicator
        /// </summary>
        internal Definitions.enumVIRTUAL_MASTER VirtualMaster
        {
            get
            {
                return _VirtualMaster;
            }
        } 
        
        /// <summary>
        /// the file name in the file system
        /// </summary>
        public string FullFileName
        {
            get { return _FullFileName; }
        }

        /// <summary>
        /// Keyplan file scheme of the file
        /// In other implementation defined as keyplanId
        /// </summary>
        public string Keyplan
        {
            get { return _Keyplan; }
        }

        /// <summary>
        /// device id of file
        /// </summary>
        public DeviceId DeviceId
        {
            get { return this._DeviceId; }
        }

        /// <summary>
        /// Null means the size was never provided; the public side exposes it read-only.
        /// </summary>
        private UInt32? _FileSize = null;
        /// <summary>
        /// gets the file size
        /// </summary>
        public UInt32? FileSize
        {
            get { return this._FileSize; }
        }

        internal UInt32? FileSizeInternal
        {
            get { return this._FileSize; }
            set { this._FileSize = value; }
        }

        private string _FatName = null;

        internal string FatNameInternal
        {
            get { return this._FatName; }
            set { this._FatName = value; }
        }
        /// <summary>
        /// gets the fat file name
        /// </summary>
        public string FatName
        {
            get { return this._FatName; }
        }

        /// <summary>
        /// Null means no configuration hash was supplied; only internal code sets it.
        /// </summary>
        private UInt32? _ConfigurationHash = null;
        /// <summary>
        /// gets the Configuration hash
        /// </summary>
        public UInt32? ConfigurationHash
        {
            get { return this._ConfigurationHash; }
        }

        internal UInt32? ConfigurationHashInternal
        {
            get { return this._ConfigurationHash; }
            set { this._ConfigurationHash = value; }
        }
    }
}

using System;

namespace Symelor.Garlenor.LegicAdvant2000
{
    /// <summary>
    /// This is the shared base for the file-system headers read from a transponder, and each
    /// file-system kind adds its own fields.
    /// </summary>
    public abstract class FsInfo : ITxpInfo
    {
        public byte Version { get; set; }

        /// <summary>
        /// Size of TXP page
        /// </summary>
        public uint PageSize { get; set; }

        public ushort ApplicationStorageSize { get; set; }

        /// <summary>
        /// Encryption of TXP's filesystem header
        /// TRUE/FALSE
        /// </summary>
        public byte Encryption { get; set; }
    }
}

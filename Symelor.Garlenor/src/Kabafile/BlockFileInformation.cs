/*
 * Header block variant that also reports a FAT name, a file size and the configuration hash, all
 * taken from header info that the inherited constructor has already parsed. It does no parsing of
 * its own.
 */
using Symelor.Garlenor.SmartCom.Data;
namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Represents the block type 1 containing basic information about a garlenor configuration file
    /// </summary>
    internal class BlockFileInformation : BlockHeader
    {
        /// <summary>
        /// The base result leaves FAT name and size null and does not set the configuration hash.
        /// This override fills all three from the parsed header info.
        /// </summary>
        internal override PDFileInfo FileInfo
        {
            get
            {
                PDFileInfo info = base.FileInfo;
                info.FatNameInternal = this._HeaderInfo.FatName;
                info.SizeInternal = this._HeaderInfo.FileSize;
                info.ConfigurationHashInternal = this._HeaderInfo.ConfigurationHashInternal;
                return info;
            }
        }

        public uint? FileSize
        {
            get { return this._HeaderInfo.FileSize; }
        }

        public string FatName
        {
            get { return this._HeaderInfo.FatName; }
        }

        internal BlockFileInformation(byte[] data) : base(data)
        {
        }
    }
}

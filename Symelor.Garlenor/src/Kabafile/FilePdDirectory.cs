/*
 * Loads a directory of stored files. Each directory-info block is parsed into one file-information
 * entry and appended to DirInfo, while other tags go to the base loader. Errors from any block are
 * logged instead of being passed to the caller.
 */
using System;
using System.IO;
using Symelor.Garlenor.Kabafile;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;


namespace Symelor.Garlenor.Kabafile
{
    public sealed class FilePdDirectory : FileBase
    {
        public FilePdDirectory() : base(DeviceId.Undefined_Actuator, 1, enumFILETYPE.FT_FILETYPE_PD_DIR)
        {
            // Starts empty, so a load with no info blocks leaves an empty directory.
            this._DirInfo = new SmartCom.Data.PdFileInfoCollection(); 
        }

        public override string ToString()
        {
            return "FilePdDirectory"; 
        }


        private SmartCom.Data.PdFileInfoCollection _DirInfo; 
        public SmartCom.Data.PdFileInfoCollection DirInfo
        {
            get { return this._DirInfo; }
        }

        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                switch (tag)
                {
                    case Definitions.FT_PD_DIR_INFO:
                        BlockFileInformation block = new BlockFileInformation(data);
                        // Entries keep their load order, and duplicates are not filtered out.
                        this._DirInfo.Add(block.FileInfo);
                        break;

                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Parse errors and base-handler errors are only logged, not rethrown, so a bad
                // block simply adds no entry.
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source + "\n" + ex.StackTrace);
            }
        }
    }
}

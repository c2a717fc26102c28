using System;
using System.IO;
using System.IO.Compression;

namespace Symelor.Est.Plugin.BelreTixUpdate
{
    /// <summary>
    /// The rule a firmware package must meet before the choose-file step lets the download start.
    /// </summary>
    public static class FirmwarePackage
    {
        /// <summary>
        /// Accepts only a .zip holding exactly one entry, which is a non-empty .bin file; e.g. a
        /// zip with a .bin and a readme is rejected. Kept free of WPF types, so that the rule can be
        /// checked without a window.
        /// </summary>
        public static bool IsFileAcceptable(string fullFileName)
        {
            
            if (!fullFileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            
            if (File.Exists(fullFileName)) 
            {
                using (FileStream stream = File.OpenRead(fullFileName))
                {
                    // ZipArchive throws InvalidDataException for a file that is not a valid
                    // archive, and nothing here catches it.
                    using (ZipArchive archive = new ZipArchive(stream))
                    {
                        int numberOfEntries = 0;
                        bool binFilefound = false;
                        foreach (ZipArchiveEntry zipEntry in archive.Entries)
                        {
                            numberOfEntries++;
                            if (zipEntry.Name.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) && 
                                zipEntry.Length > 0)
                            {
                                binFilefound = true;
                            }
                        }
                        if (numberOfEntries == 1 && binFilefound)
                        {
                            return true;
                        }
                    }
                    }
                }
            return false;
        }
    }
}

/*
 * Opens a zip-based programmer package and sorts its entries by file extension: .bin as firmware,
 * .g as images, .csv as languages and .txt as checksum. LoadProgrammerPackage copies each matching
 * entry into a MemoryStream through Copy, so the returned streams stay readable after the archive
 * and its file stream are closed at the end of the using block. IsProgrammerFirmwareFile checks
 * only that .bin, .g and .csv entries are present, without reading their contents.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Symelor.Garlenor.PumoriController.Updating
{
    /// <devdoc>
    /// This is just a Zip file that should have the extension ".zip".
    /// </devdoc>
    public class ProgrammerPackage
    {
        private static MemoryStream Copy(ZipArchiveEntry zipArchiveEntry)
        {
            // The buffer takes the entry's uncompressed length. The loop below repeats because
            // Read may return fewer bytes than asked for; if the entry stream ends early, the rest
            // of the buffer stays zero.
            byte[] data = new byte[zipArchiveEntry.Length];
            using (Stream stream = zipArchiveEntry.Open())
            {
                int offset = 0;
                while (offset < data.Length)
                {
                    int read = stream.Read(data, offset, data.Length - offset);
                    if (read <= 0)
                    {
                        break;
                    }
                    offset += read;
                }
            }
            // The MemoryStream wraps the filled buffer at position 0, ready to be read.
            return new MemoryStream(data);
        }

        /// <summary>
        /// Loads a Programmer package.
        /// </summary>
        /// <param name="fullFileName">Full file name of the Programmer package.</param>
        /// <param name="firmwareStream">Firmware stream from zip package.</param>
        /// <param name="imageStream">Image stream from zip package.</param>
        /// <param name="languageStream">Languages stream from zip package.</param>
        /// <param name="checksumStream">Checksum stream from zip package.</param>
        internal static void LoadProgrammerPackage(string fullFileName, out Stream firmwareStream, out Stream imageStream, out Stream languageStream, out Stream checksumStream)
        {
            // The outputs start as null, so any content type with no matching entry comes back as
            // null rather than causing an exception.
            firmwareStream = null;
            imageStream = null;
            languageStream = null;
            checksumStream = null;

            if (!File.Exists(fullFileName))
            {
                throw new FileNotFoundException("The requested file could not be found.", fullFileName);
            }

            using (ZipArchive zipArchive = new ZipArchive(File.OpenRead(fullFileName)))
            {
                // If several entries share an extension, each later one replaces the earlier copy,
                // so the last one in archive order wins. Entries with other extensions are
                // ignored. Names are compared without regard to case, so "FW.BIN" counts as
                // firmware.
                foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
                {
                    if (zipArchiveEntry.Name.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
                    {
                        firmwareStream = Copy(zipArchiveEntry);
                    }
                    else if (zipArchiveEntry.Name.EndsWith(".g", StringComparison.InvariantCultureIgnoreCase))
                    {
                        imageStream = Copy(zipArchiveEntry);
                    }
                    else if (zipArchiveEntry.Name.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
                    {
                        languageStream = Copy(zipArchiveEntry);
                    }
                    else if (zipArchiveEntry.Name.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        checksumStream = Copy(zipArchiveEntry);
                    }
                }
            }
        }

        public static bool IsProgrammerFirmwareFile(string fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                return false;
            }

            bool containsBin = false;
            bool containsImage = false;
            bool containsLanguage = false;

            // Any exception while opening or listing the archive, such as for a file that is not a
            // zip archive, turns into a false result instead of being passed to the caller.
            try
            {
                using (ZipArchive zipArchive = new ZipArchive(File.OpenRead(fullFileName)))
                {
                    foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
                    {
                        if (zipArchiveEntry.Name.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
                        {
                            containsBin = true;
                        }
                        else if (zipArchiveEntry.Name.EndsWith(".g", StringComparison.InvariantCultureIgnoreCase))
                        {
                            containsImage = true;
                        }
                        else if (zipArchiveEntry.Name.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
                        {
                            containsLanguage = true;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            // A .txt checksum entry is not required here, although LoadProgrammerPackage returns
            // one when it is present.
            return containsBin && containsImage && containsLanguage;
        }
    }
}

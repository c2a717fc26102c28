/*
 * Checks FirmwarePackage.IsFileAcceptable against packages built for each case. Each case writes a
 * zip into a fresh temp folder from a "name:content" list, or writes no file when the list is
 * null. It then compares the verdict with the expected one and removes the folder.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Symelor.Est.Plugin.BelreTixUpdate.Tests
{
    /// <summary>
    /// The rule the choose-file step applies before Next: a .zip holding exactly one entry, a
    /// non-empty .bin file. Anything else shows the override box.
    /// </summary>
    public class FirmwarePackageTests
    {
        /// <param name="entries">entries of the package, "name:content" separated by '|'; null writes no zip at all</param>
        [Theory]
        [InlineData("B9107.zip", "B9107_0400.bin:firmware", true)]
        [InlineData("B9107.ZIP", "fw/B9107_0400.BIN:firmware", true)]
        [InlineData("B9107.zip", "B9107_0400.bin:firmware|readme.txt:text", false)]
        [InlineData("B9107.zip", "B9107_0400.bin:", false)]
        [InlineData("B9107.zip", "B9107_0400.hex:firmware", false)]
        [InlineData("B9107.zip", "", false)]
        [InlineData("B9107.bin", "B9107_0400.bin:firmware", false)]
        [InlineData("B9107.zip", null, false)]
        public void OnlyAZipHoldingOneNonEmptyBinIsAccepted(string fileName, string entries, bool accepted)
        {
            // A random folder per case means no file from another case is ever seen, and the
            // finally block can clear everything with one recursive delete.
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string fullFileName = Path.Combine(directory, fileName);
            try
            {
                // A null list leaves the path pointing at no file. An empty string still creates a
                // zip, but one with no entries, because RemoveEmptyEntries yields nothing to loop
                // over.
                if (entries != null)
                {
                    using (ZipArchive archive = ZipFile.Open(fullFileName, ZipArchiveMode.Create))
                    {
                        foreach (string entry in entries.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Every entry needs a colon, or parts[1] throws. "B9107_0400.bin:"
                            // gives parts[1] = "", which writes a zero-byte entry.
                            string[] parts = entry.Split(':');
                            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(parts[0]).Open()))
                            {
                                writer.Write(parts[1]);
                            }
                        }
                    }
                }

                Assert.Equal(accepted, FirmwarePackage.IsFileAcceptable(fullFileName));
            }
            finally
            {
                // The recursive delete also removes the zip, if one was written, together with the
                // folder.
                Directory.Delete(directory, true);
            }
        }
    }
}

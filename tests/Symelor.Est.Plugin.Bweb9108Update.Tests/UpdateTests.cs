using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TordeZa;
using Xunit;

namespace Symelor.Est.Plugin.Bweb9108Update.Tests
{
    /// <summary>
    /// Bweb9108UpdateHelper against the FslWinusb_v2.dll stand-in (stubs/fslwinusb), which models the
    /// terminal in its bootloader. The terminal in standard mode is found through WMI, which Mono lacks,
    /// so these tests start from the bootloader. The helper is static: the tests run one after another.
    /// </summary>
    public class UpdateTests
    {
        [Fact]
        public void UpdateFlashesTheS19OfThePackageAndSwitchesBackToStandardMode()
        {
            string s19 = WriteS19();
            string zip = WriteZip(new KeyValuePair<string, string>("B9108_85.S19", File.ReadAllText(s19)));
            List<UpdateStatus> statuses = new List<UpdateStatus>();
            EventHandler<FirmwareUpdatingEventArgs> onUpdating = (sender, e) => statuses.Add(e.Status);

            Assert.True(Bweb9108UpdateHelper.IsInBootloaderMode);
            Assert.Equal("JM128 BL 1.0", Bweb9108UpdateHelper.GetBootloaderVersionNo());
            Bweb9108UpdateHelper.FirmwareUpdating += onUpdating;
            try
            {
                Bweb9108UpdateHelper.Update(zip);
            }
            finally
            {
                Bweb9108UpdateHelper.FirmwareUpdating -= onUpdating;
                DeleteExtracted("B9108_85.S19");
            }

            Assert.Equal(new[] { UpdateStatus.EreaseMemory, UpdateStatus.BlankCheck, UpdateStatus.ProgramMCU, UpdateStatus.VerifyDevice, UpdateStatus.SwitchToStandardMode, UpdateStatus.Finished }, statuses.ToArray());
            // The terminal has left its bootloader; opened again, its flash holds the file.
            Assert.False(modFunctionsWinUSB.fnWinusbAlive());
            modFunctionsWinUSB.bJM128_Working = modFunctionsWinUSB.fnWinusb_OpenConfig_DeviceB();
            extendedFunctions.s19FilePath = s19;
            extendedFunctions.VerifyDeviceMcu();
            byte[] status = new byte[1];
            Assert.True(modFunctionsWinUSB.fnWinusb_ControlIn(0x8F, 0, 0, 1, ref status));
            Assert.Equal(1, status[0]);
            modFunctionsWinUSB.fnWinusb_ControlOut(0x85, 0, 0, 0, new byte[12]);
            modFunctionsWinUSB.bJM128_Working = false;
            File.Delete(s19);
            File.Delete(zip);
        }

        /// <summary>
        /// An s19 file that can no longer be read when programming starts ends the update with
        /// Failed; the terminal stays in its bootloader.
        /// </summary>
        [Fact]
        public void UpdateThatCannotReadTheS19EndsFailed()
        {
            string s19 = WriteS19() + ".s19";
            File.Move(s19.Substring(0, s19.Length - 4), s19);
            List<UpdateStatus> statuses = new List<UpdateStatus>();
            EventHandler<FirmwareUpdatingEventArgs> onUpdating = (sender, e) =>
            {
                statuses.Add(e.Status);
                if (e.Status == UpdateStatus.ProgramMCU)
                {
                    File.Delete(s19);
                }
            };

            Assert.True(Bweb9108UpdateHelper.IsInBootloaderMode);
            Bweb9108UpdateHelper.FirmwareUpdating += onUpdating;
            try
            {
                Bweb9108UpdateHelper.Update(s19);
            }
            finally
            {
                Bweb9108UpdateHelper.FirmwareUpdating -= onUpdating;
            }

            Assert.Equal(new[] { UpdateStatus.EreaseMemory, UpdateStatus.BlankCheck, UpdateStatus.ProgramMCU, UpdateStatus.Failed }, statuses.ToArray());
            Assert.True(modFunctionsWinUSB.fnWinusbAlive());
        }

        /// <summary>
        /// From a zip the helper takes the non-empty .s19 entry, in any letter case and folder; other
        /// entries and empty .s19 files are passed over.
        /// </summary>
        [Fact]
        public void FilePathTakesTheNonEmptyS19FromTheZip()
        {
            string zip = WriteZip(new KeyValuePair<string, string>("readme.txt", "text"),
                new KeyValuePair<string, string>("empty.s19", ""),
                new KeyValuePair<string, string>("fw/B9108_85.S19", "S70500000000FA\r\n"));
            try
            {
                Bweb9108UpdateHelper.FilePath = zip;
                Assert.Equal("B9108_85.S19", Bweb9108UpdateHelper.FilePath.Substring(Bweb9108UpdateHelper.FilePath.Length - 12));
                Assert.Equal("S70500000000FA\r\n", File.ReadAllText(Bweb9108UpdateHelper.FilePath));
            }
            finally
            {
                DeleteExtracted("B9108_85.S19");
                File.Delete(zip);
            }

            Assert.Throws<FileNotFoundException>(() => Bweb9108UpdateHelper.FilePath = zip);
        }

        /// <summary>
        /// Removes the file the helper unzipped, and its temp folder.
        /// </summary>
        private static void DeleteExtracted(string fileName)
        {
            string path = Bweb9108UpdateHelper.FilePath;
            if (path != null && path.EndsWith(fileName) && File.Exists(path))
            {
                File.Delete(path);
                Directory.Delete(path.Substring(0, path.Length - fileName.Length));
            }
        }

        private static string WriteZip(params KeyValuePair<string, string>[] entries)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    using (Stream stream = archive.CreateEntry(entry.Key).Open())
                    {
                        byte[] data = Encoding.ASCII.GetBytes(entry.Value);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// An S19 file with 16-byte S3 records at 0x1000 and 0x10010 (address bit 16 goes into wValue).
        /// </summary>
        private static string WriteS19()
        {
            List<string> lines = new List<string> { "S00600004844521B" };
            foreach (uint address in new uint[] { 0x1000, 0x10010 })
            {
                List<byte> record = new List<byte> { 21, (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address };
                for (int i = 0; i < 16; i++)
                {
                    record.Add((byte)(0x3C ^ i ^ address));
                }
                record.Add((byte)~record.Sum(b => b));
                lines.Add("S3" + BitConverter.ToString(record.ToArray()).Replace("-", ""));
            }
            lines.Add("S70500000000FA");
            string path = Path.GetTempFileName();
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }
    }
}

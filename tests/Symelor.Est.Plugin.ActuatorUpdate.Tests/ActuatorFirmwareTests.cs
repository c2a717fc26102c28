/*
 * Tests for reading actuator firmware packages and for the bookkeeping of which packages to add to
 * or delete from the programmer. xUnit builds a new instance of the class for every test, so each
 * test gets its own temporary folder from the constructor, and Dispose deletes that folder
 * afterwards. CreatePackage and Entry build real zip files in that folder, which
 * ActuatorFirmwareData.CreateDataFromFile then reads. The list tests instead build
 * ActuatorFirmwareData objects directly through Add and change them through Remove and
 * SetFilesOnProgrammer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Symelor.Est.Plugin.ActuatorUpdate;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
using Symelor.Garlenor.PumoriController.Misc;
using Xunit;

namespace Symelor.Est.Plugin.ActuatorUpdate.Tests
{
    public class ActuatorFirmwareTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format has no hyphens and makes the folder name unique for each
        /// instance, so tests never see each other's packages.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "ActuatorUpdateTests" + Guid.NewGuid().ToString("N"));

        public ActuatorFirmwareTests()
        {
            Directory.CreateDirectory(_Folder);
        }

        public void Dispose()
        {
            // A recursive delete is needed because the folder still holds the zip files the test
            // wrote.
            Directory.Delete(_Folder, true);
        }

        /// <summary>
        /// Each tuple is an entry path inside the archive and its bytes. Paths with slashes, such
        /// as "FIRMWARE/0001_Compact/ACT_0142.hex", become entries in folders within the zip.
        /// Returns the full path of the new zip.
        /// </summary>
        private string CreatePackage(string name, params Tuple<string, byte[]>[] entries)
        {
            string fullFileName = Path.Combine(_Folder, name);
            using (ZipArchive archive = ZipFile.Open(fullFileName, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (Stream stream = archive.CreateEntry(entry.Item1).Open())
                    {
                        stream.Write(entry.Item2, 0, entry.Item2.Length);
                    }
                }
            }
            return fullFileName;
        }

        private static Tuple<string, byte[]> Entry(string name, params byte[] data)
        {
            return Tuple.Create(name, data);
        }

        [Fact]
        public void CreateDataFromFile_SortsThePackageFilesIntoTheirParts()
        {
            // The entry paths are what the assertions depend on. The file under FIRMWARE/<group>
            // is the firmware, the .lnk beside it is the link file, OS/ and BT_BL/ hold the LEGIC
            // OS and the Bluetooth bootloader, and the .sig at the top level is the signature.
            string file = CreatePackage("ACT_0142.zip",
                Entry("FIRMWARE/0001_Compact/ACT_0142.hex", 1, 2, 3),
                Entry("FIRMWARE/0001_Compact/ACT_0142.lnk", 4),
                Entry("OS/LEGICOS.bin", 5, 6),
                Entry("BT_BL/BOOT.bin", 7),
                Entry("ACT_0142.sig", 8, 9));
            var collection = new ActuatorFirmwareDataCollection("FilesOnComputer");

            ActuatorFirmwareData data = ActuatorFirmwareData.CreateDataFromFile(file, collection, ActuatorFirmwareStatus.OnComputer);

            Assert.Equal("ACT_0142", data.FileNameWithoutExtension);
            // The group is expected to be the whole folder name under FIRMWARE, and
            // GroupFolderName only its part before the underscore ("0001_Compact" gives "0001").
            Assert.Equal("0001_Compact", data.Group);
            Assert.Equal("0001", data.GroupFolderName);
            Assert.Equal("ACT_0142.hex", data.ActuatorFirmwareFileInfo.FileName);
            Assert.Equal(new byte[] { 1, 2, 3 }, data.ActuatorFirmwareFileInfo.Data);
            Assert.Equal(3u, data.ActuatorFirmwareFileInfo.FileSize);
            Assert.Equal("ACT_0142.lnk", data.ActuatorFirmwareLinkFile.FileName);
            Assert.Equal(new byte[] { 5, 6 }, data.LegicOsFileInfo.Data);
            Assert.Equal("BOOT.bin", data.BluetoothBootloaderFileInfo.FileName);
            Assert.Equal(new byte[] { 8, 9 }, data.Signature);
            // Parts that have no entry in the package are expected to stay null, not to be empty
            // objects.
            Assert.Null(data.LegicOsmFileInfo);
            Assert.Null(data.EmberFirmwareFileInfo);
            Assert.Null(data.BluetoothApplicationFileInfo);
            Assert.Same(collection, data.Collection);
        }

        [Fact]
        public void CreateDataFromFile_GivesNullForAFileThatIsNoZip()
        {
            string file = Path.Combine(_Folder, "broken.zip");
            // Plain text saved with a .zip name: reading it is expected to give null instead of
            // throwing.
            File.WriteAllText(file, "no zip");

            Assert.Null(ActuatorFirmwareData.CreateDataFromFile(file, null, ActuatorFirmwareStatus.OnComputer));
        }

        [Fact]
        public void ProgrammerList_AddsPackagesNotYetWrittenAndDeletesThoseRemovedFromTheProgrammer()
        {
            // A and B are already on the programmer, while C and D exist only on the computer.
            // Removing B should queue it for deletion. Removing D should drop it from the list,
            // because it was never written. That leaves 4 − 1 = 3 entries, with C the only one to
            // add.
            var data = new ActuatorUpdateData { FilesOnProgrammer = new ActuatorFirmwareDataCollection("FilesOnProgrammer") };
            ActuatorFirmwareData kept = Add(data, "A", ActuatorFirmwareStatus.OnProgrammer);
            ActuatorFirmwareData removedFromProgrammer = Add(data, "B", ActuatorFirmwareStatus.OnProgrammer);
            ActuatorFirmwareData added = Add(data, "C", ActuatorFirmwareStatus.OnComputer);
            ActuatorFirmwareData addedAndDropped = Add(data, "D", ActuatorFirmwareStatus.OnComputer);
            int changes = 0;
            Action onChanged = () => changes++;
            // DataChanged is static, so the handler is detached in finally; otherwise it would
            // keep counting events raised in other tests. The expected count of 2 is one event per
            // Remove.
            ActuatorFirmwareData.DataChanged += onChanged;

            try
            {
                removedFromProgrammer.Remove();
                addedAndDropped.Remove();
            }
            finally
            {
                ActuatorFirmwareData.DataChanged -= onChanged;
            }

            Assert.Equal(new[] { added }, data.FilesToAdd);
            Assert.Equal(new[] { removedFromProgrammer }, data.FilesToDelete);
            Assert.DoesNotContain(addedAndDropped, data.FilesOnProgrammer);
            Assert.Equal(3, data.FilesOnProgrammer.Count);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ProgrammerList_IsFilledWithTheFilesReadFromTheProgrammer()
        {
            var data = new ActuatorUpdateData { FilesOnProgrammer = new ActuatorFirmwareDataCollection("FilesOnProgrammer") };
            ActuatorFirmwareData added = Add(data, "C", ActuatorFirmwareStatus.OnComputer);
            // An entry left from an earlier read of the programmer. The assertions expect
            // SetFilesOnProgrammer to replace it with the newly listed files, to keep the
            // OnComputer entry C in front, and to add the listed files in the order given.
            Add(data, "Read before", ActuatorFirmwareStatus.OnProgrammer);
            var link = new ProgrammerFileInfo { FileName = "ACT_0142.lnk", FolderName = "0001" };
            var listed = new List<ActuatorFirmwareInfo>
            {
                new ActuatorFirmwareInfo { ActuatorFirmwareFile = new ProgrammerFileInfo { FileName = "ACT_0142.hex", FolderName = "0001" }, ActuatorFirmwareLinkFile = link },
                new ActuatorFirmwareInfo { ActuatorFirmwareFile = new ProgrammerFileInfo { FileName = "ACT_0200.hex", FolderName = "0002" } }
            };

            data.SetFilesOnProgrammer(listed);

            ActuatorFirmwareData onProgrammer = data.FilesOnProgrammer.Single(firmware => firmware.FileNameWithoutExtension == "ACT_0142");
            Assert.Equal(new[] { "C", "ACT_0142", "ACT_0200" }, data.FilesOnProgrammer.Select(firmware => firmware.FileNameWithoutExtension));
            Assert.Equal(ActuatorFirmwareStatus.OnProgrammer, onProgrammer.Status);
            Assert.Equal("0001", onProgrammer.GroupFolderName);
            Assert.Equal(new[] { added }, data.FilesToAdd);
            Assert.Empty(data.FilesToDelete);

            // Removing an entry that was read from the programmer should queue it for deletion,
            // carrying the same link file object that was passed in, not a copy.
            onProgrammer.Remove();

            Assert.Same(link, Assert.Single(data.FilesToDelete).ActuatorFirmwareLinkFile);
        }

        private static ActuatorFirmwareData Add(ActuatorUpdateData data, string name, ActuatorFirmwareStatus status)
        {
            // FullFileName is the name plus ".zip", so FileNameWithoutExtension gives back the
            // bare name ("C") that the assertions compare.
            var firmware = new ActuatorFirmwareData(data.FilesOnProgrammer) { FullFileName = name + ".zip", Group = "0001", Status = status };
            data.FilesOnProgrammer.Add(firmware);
            return firmware;
        }

        [Fact]
        public void SignatureCheck_RefusesAPackageSignedWithAnotherKey()
        {
            byte[] firmware = { 1, 2, 3, 4 };
            byte[] signature;
            // A new 2048-bit key pair is made and thrown away after signing, so the signature
            // cannot match the key the check verifies against.
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                signature = rsa.SignData(firmware, new SHA1CryptoServiceProvider());
            }
            string file = CreatePackage("ACT_0001.zip", Entry("FIRMWARE/0001/ACT_0001.hex", firmware), Entry("ACT_0001.sig", signature));
            ActuatorFirmwareData data = ActuatorFirmwareData.CreateDataFromFile(file, null, ActuatorFirmwareStatus.OnComputer);

            Assert.Equal(signature, data.Signature);
            Assert.False(FirmwareSignatureVisualizer.CheckAndShowMessage(data, file, true));
            // Missing package data is also expected to give false, not an exception.
            Assert.False(FirmwareSignatureVisualizer.CheckAndShowMessage(null, file, true));
        }
    }
}

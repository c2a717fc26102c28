using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.Tasks;
using Symelor.Shared.Diagnostics;

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// One actuator firmware package, on the computer or on the programmer. A package file (*.zip)
    /// holds its files in the folders of the programmer they are written to:
    /// FIRMWARE/&lt;group&gt;/ the actuator firmware file and its optional link file (*.lnk), whose
    /// group is at least four characters long and names the programmer folder by its first four;
    /// OS/, OSM/, OS5/, EMBER/, BT_APP/ and BT_BL/ the optional Legic OS, Ember and Bluetooth parts;
    /// and a *.sig file, the signature of the actuator firmware file.
    /// </summary>
    public class ActuatorFirmwareData
    {
        #region Events

        /// <summary>
        /// Raised when a package has been taken off the programmer's list or marked for deletion.
        /// </summary>
        public static event Action DataChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The list the package belongs to.
        /// </summary>
        public ActuatorFirmwareDataCollection Collection { get; private set; }

        public string FullFileName { get; set; }

        public string FileNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(FullFileName); }
        }

        public string Group { get; set; }

        /// <summary>
        /// The folder below FIRMWARE on the programmer: the first four characters of the group.
        /// </summary>
        public string GroupFolderName
        {
            get { return (Group != null && Group.Length > 4) ? Group.Substring(0, 4) : Group; }
        }

        public ActuatorFirmwareStatus Status { get; set; }

        public byte[] Signature { get; set; }

        public ProgrammerFileInfo ActuatorFirmwareFileInfo { get; set; }
        public ProgrammerFileInfo ActuatorFirmwareLinkFile { get; set; }
        public ProgrammerFileInfo LegicOsFileInfo { get; set; }
        public ProgrammerFileInfo LegicOsmFileInfo { get; set; }
        public ProgrammerFileInfo LegicOs5FileInfo { get; set; }
        public ProgrammerFileInfo EmberFirmwareFileInfo { get; set; }
        public ProgrammerFileInfo BluetoothApplicationFileInfo { get; set; }
        public ProgrammerFileInfo BluetoothBootloaderFileInfo { get; set; }

        #endregion

        public ActuatorFirmwareData(ActuatorFirmwareDataCollection collection)
        {
            this.Collection = collection;
        }

        #region Methods

        /// <summary>
        /// Reads a package file. Returns null, after logging why, when the file cannot be read as
        /// a zip archive.
        /// </summary>
        public static ActuatorFirmwareData CreateDataFromFile(string fullFileName, ActuatorFirmwareDataCollection collection, ActuatorFirmwareStatus status)
        {
            try
            {
                ActuatorFirmwareData data = new ActuatorFirmwareData(collection) { FullFileName = fullFileName, Status = status };

                using (ZipArchive archive = ZipFile.OpenRead(fullFileName))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Folder entries have no name.
                        if (entry.Name.Length == 0)
                        {
                            continue;
                        }

                        string[] folders = entry.FullName.Split('/', '\\');
                        string folder = folders.Length > 1 ? folders[folders.Length - 2] : string.Empty;

                        if (entry.Name.EndsWith(".sig", StringComparison.InvariantCultureIgnoreCase))
                        {
                            data.Signature = ReadEntry(entry);
                        }
                        else if (folders.Length == 3 && folders[0] == TaskHelper.FirmwareDirectoryName)
                        {
                            data.Group = folder;

                            if (entry.Name.EndsWith(".lnk", StringComparison.InvariantCultureIgnoreCase))
                            {
                                data.ActuatorFirmwareLinkFile = CreateFileInfo(entry, folder);
                            }
                            else
                            {
                                data.ActuatorFirmwareFileInfo = CreateFileInfo(entry, folder);
                            }
                        }
                        else if (folders.Length == 2)
                        {
                            ProgrammerFileInfo file = CreateFileInfo(entry, folder);

                            if (folder == TaskHelper.LegicOsDirectoryName)
                            {
                                data.LegicOsFileInfo = file;
                            }
                            else if (folder == TaskHelper.LegicOsmDirectoryName)
                            {
                                data.LegicOsmFileInfo = file;
                            }
                            else if (folder == TaskHelper.LegicOs5DirectoryName)
                            {
                                data.LegicOs5FileInfo = file;
                            }
                            else if (folder == TaskHelper.EmberFirmwareDirectoryName)
                            {
                                data.EmberFirmwareFileInfo = file;
                            }
                            else if (folder == TaskHelper.BluetoothApplicationFirmwareDirectoryName)
                            {
                                data.BluetoothApplicationFileInfo = file;
                            }
                            else if (folder == TaskHelper.BluetoothBootloaderFirmwareDirectoryName)
                            {
                                data.BluetoothBootloaderFileInfo = file;
                            }
                        }
                    }
                }

                return data;
            }
            catch (Exception x)
            {
                Logger.LogCatch(MethodBase.GetCurrentMethod(), x);
                return null;
            }
        }

        /// <summary>
        /// Takes the package off the programmer's list: a package still to be written is dropped,
        /// one on the programmer is marked for deletion.
        /// </summary>
        public void Remove()
        {
            if (Status == ActuatorFirmwareStatus.OnComputer)
            {
                Collection.Remove(this);
            }
            else
            {
                Status = ActuatorFirmwareStatus.ToDelete;
            }

            if (DataChanged != null)
            {
                DataChanged();
            }
        }

        private static ProgrammerFileInfo CreateFileInfo(ZipArchiveEntry entry, string folder)
        {
            return new ProgrammerFileInfo
            {
                FileName = entry.Name,
                FolderName = folder,
                FileSize = (uint)entry.Length,
                Modified = entry.LastWriteTime.DateTime,
                Data = ReadEntry(entry)
            };
        }

        private static byte[] ReadEntry(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        #endregion
    }
}

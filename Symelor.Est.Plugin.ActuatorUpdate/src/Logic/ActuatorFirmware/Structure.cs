using System.Collections.Generic;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.Tasks;

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// The folders of the programmer, each with the names of the files the packages put into it:
    /// the firmware and its link file into FIRMWARE/&lt;group folder&gt;, the other parts into
    /// their own folders at the root.
    /// </summary>
    public class Structure : SortedDictionary<string, SortedSet<string>>
    {
        public void AddFirmware(ActuatorFirmwareData data)
        {
            string firmwareFolder = TaskHelper.FirmwareDirectoryName + "/" + data.GroupFolderName;

            AddFile(firmwareFolder, data.ActuatorFirmwareFileInfo);
            AddFile(firmwareFolder, data.ActuatorFirmwareLinkFile);
            AddFile(TaskHelper.LegicOsDirectoryName, data.LegicOsFileInfo);
            AddFile(TaskHelper.LegicOsmDirectoryName, data.LegicOsmFileInfo);
            AddFile(TaskHelper.LegicOs5DirectoryName, data.LegicOs5FileInfo);
            AddFile(TaskHelper.EmberFirmwareDirectoryName, data.EmberFirmwareFileInfo);
            AddFile(TaskHelper.BluetoothApplicationFirmwareDirectoryName, data.BluetoothApplicationFileInfo);
            AddFile(TaskHelper.BluetoothBootloaderFirmwareDirectoryName, data.BluetoothBootloaderFileInfo);
        }

        private void AddFile(string folder, ProgrammerFileInfo file)
        {
            if (file == null)
            {
                return;
            }

            SortedSet<string> files;
            if (!TryGetValue(folder, out files))
            {
                files = new SortedSet<string>();
                Add(folder, files);
            }

            files.Add(file.FileName);
        }
    }
}

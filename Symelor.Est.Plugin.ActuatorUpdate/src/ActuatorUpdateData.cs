using System.Collections.Generic;
using System.Linq;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Est.Plugin.ActuatorUpdate
{
    public class ActuatorUpdateData
    {
        public string ActuatorFwFilesPath { get; set; }

        public ActuatorFirmwareDataCollection FilesOnComputer { get; set; }

        /// <summary>
        /// The packages on the programmer and those added to be written to it.
        /// </summary>
        public ActuatorFirmwareDataCollection FilesOnProgrammer { get; set; }

        /// <summary>
        /// The packages added to the programmer's list and not yet written.
        /// </summary>
        public List<ActuatorFirmwareData> FilesToAdd
        {
            get { return FilesOnProgrammer.Where(data => data.Status == ActuatorFirmwareStatus.OnComputer).ToList(); }
        }

        /// <summary>
        /// The packages on the programmer marked for deletion.
        /// </summary>
        public List<ActuatorFirmwareData> FilesToDelete
        {
            get { return FilesOnProgrammer.Where(data => data.Status == ActuatorFirmwareStatus.ToDelete).ToList(); }
        }

        public CommandResult Result { get; set; }

        /// <summary>
        /// Puts the packages read from the programmer into the programmer's list, in place of
        /// those read before. The packages added to be written stay.
        /// </summary>
        public void SetFilesOnProgrammer(List<ActuatorFirmwareInfo> actuatorFirmwareInfos)
        {
            foreach (ActuatorFirmwareData data in FilesOnProgrammer.Where(data => data.Status != ActuatorFirmwareStatus.OnComputer).ToList())
            {
                FilesOnProgrammer.Remove(data);
            }

            foreach (ActuatorFirmwareInfo info in actuatorFirmwareInfos)
            {
                // A package is known by the name of its firmware file, and its group by the
                // programmer folder.
                FilesOnProgrammer.Add(new ActuatorFirmwareData(FilesOnProgrammer)
                {
                    FullFileName = info.ActuatorFirmwareFile.FileName,
                    Group = info.ActuatorFirmwareFile.FolderName,
                    Status = ActuatorFirmwareStatus.OnProgrammer,
                    ActuatorFirmwareFileInfo = info.ActuatorFirmwareFile,
                    ActuatorFirmwareLinkFile = info.ActuatorFirmwareLinkFile
                });
            }
        }
    }
}

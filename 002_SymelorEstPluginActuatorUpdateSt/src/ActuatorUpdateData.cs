using System.Collections.Generic;
using System.Linq;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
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
    }
}

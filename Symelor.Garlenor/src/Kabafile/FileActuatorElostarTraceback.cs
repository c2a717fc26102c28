/*
 * Concrete traceback file for Elostar actuators, tied to ActEstTraceback by its attribute. Both
 * constructors pass the Elostar traceback file type to FileActuatorTraceback, the parameterless
 * one with the default DeviceId.
 */
namespace Symelor.Garlenor.Kabafile
{
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;

    [ActuatorFileMapping(DTO.Actuator.FileType.ActEstTraceback)]
    public sealed class FileActuatorElostarTraceback : FileActuatorTraceback
    {
        public FileActuatorElostarTraceback(DeviceId deviceId)
            : base(deviceId, enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK)
        {
        }

        public FileActuatorElostarTraceback() 
            : base(default(DeviceId), enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK)
        {
        }
    }
}

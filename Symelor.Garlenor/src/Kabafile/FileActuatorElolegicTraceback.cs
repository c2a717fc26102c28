/*
 * Concrete traceback file for Elolegic actuators, tied to ActEloTraceback by its attribute. Both
 * constructors pass the Elo traceback file type to FileActuatorTraceback, and the parameterless
 * one uses the default DeviceId.
 */
namespace Symelor.Garlenor.Kabafile
{
    using Symelor.Garlenor.DTO.Actuator;

    using Symelor.Garlenor.Kabafile.Domain;

    [ActuatorFileMapping(DTO.Actuator.FileType.ActEloTraceback)]
    public sealed class FileActuatorElolegicTraceback : FileActuatorTraceback
    {
        public FileActuatorElolegicTraceback(DeviceId deviceId, int version)
            : base(deviceId, Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK)
        {
        }

        public FileActuatorElolegicTraceback() 
            : base(default(DeviceId), Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK)
        {
        }
    }
}

/*
 * Elostar partial config that holds only the user authorisation block. Both constructors fix the
 * file type, and the parameterless one passes the DeviceId default value with version 1.
 */
namespace Symelor.Garlenor.Kabafile
{
    using Symelor.Garlenor.Kabafile.Domain;

    public sealed class FileActuatorElostarPartialConfig : FileActuatorPartialConfig
    {
        #region Construction

        public FileActuatorElostarPartialConfig()
            : this(default(DeviceId), 1)
        {
        }

        internal FileActuatorElostarPartialConfig(DeviceId deviceId, int version)
            : base(deviceId, version, Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL)
        {
        } 

        #endregion

        public override string ToString()
        {
            return base.ToString();
        }
    }
}

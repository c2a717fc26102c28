/*
 * Concrete Elolegic partial configuration file. It fixes the file type to the Elo partial type and
 * relies on FileActuatorPartialConfig for its single authorisation block and for loading.
 */
using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.Kabafile
{
    public sealed class FileActuatorElolegicPartialConfig : FileActuatorPartialConfig
    {
        #region Construction

        /// <summary>
        /// Uses the default DeviceId and version 1.
        /// </summary>
        public FileActuatorElolegicPartialConfig()
            : this(default(DeviceId), 1)
        {
        }

        internal FileActuatorElolegicPartialConfig(DeviceId deviceId, int version)
            : base(deviceId, version, Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL)
        {
        } 

        #endregion

        public override string ToString()
        {
            return base.ToString();
        }
    }
}

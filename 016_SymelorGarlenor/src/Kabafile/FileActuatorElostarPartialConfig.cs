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

        /// <summary>
        /// This Elostar class passes the same ELO_PARTIAL file type as the Elolegic partial config.
        /// </summary>
        internal FileActuatorElostarPartialConfig(DeviceId deviceId, int version)
            : base(deviceId, version, Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL)
        {
        } 

        #endregion

        public override string ToString()
        {
            return base.ToString();
        }
    }
}

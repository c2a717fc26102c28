/*
 * Concrete summary (info) file for Elolegic actuators. The constructors select the Elo summary
 * file type unless another type is passed in, and all loading is done by FileActuatorInfo.
 */
namespace Symelor.Garlenor.Kabafile
{
    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;

    public sealed class FileActuatorElolegicInfo : FileActuatorInfo
    {
        #region Construction

        public FileActuatorElolegicInfo(DeviceId deviceId, int version)
            : base(deviceId, version, enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY)
        {
        }

        public FileActuatorElolegicInfo()
            : base(DeviceId.Undefined_Actuator, 1, enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY)
        {
        }

        /// <summary>
        /// Lets a caller choose a different file type while keeping the undefined actuator id and
        /// version 1.
        /// </summary>
        public FileActuatorElolegicInfo(enumFILETYPE type)
            : base(DeviceId.Undefined_Actuator, 1, type)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds no tags of its own; every block goes to the base handler unchanged.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            base.HandleLoadedData(tag, data);
        }

        #endregion
    }
}

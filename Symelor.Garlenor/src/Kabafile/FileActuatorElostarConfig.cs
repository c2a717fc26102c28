/*
 * Elostar full configuration file. Each constructor creates the Elostar-tagged authorisation and
 * master blocks and adds them to _Blocks, which the base class members then use without null
 * checks. Loading goes through the base class: it swaps in loaded blocks with matching tags and
 * then prunes the time profiles against the authorisation list.
 */
namespace Symelor.Garlenor.Kabafile
{
    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.SmartCom.Control;

    [ActuatorFileMapping(DTO.Actuator.FileType.ActEstConfig)]
    public sealed class FileActuatorElostarConfig : FileActuatorEloConfig
    {
        /// <summary>
        /// Elostar keeps no blacklist: reads always return null and any assignment stores null.
        /// </summary>
        public override BlacklistCollection Blacklist
        {
            get
            {
                return null;
            }

            set
            {
                base.Blacklist = null;
            }
        }

        #region Construction

        public FileActuatorElostarConfig()
            : base(DeviceId.Undefined_Actuator, 1, enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG)
        {
            // Elostar block identifiers 0x403 and 0x302, distinct from the Elolegic 0x401 and
            // 0x301.
            this._ActUserAuthorisation = new BlockActUserAuthorisation((ushort)Tags.TAG_AUTH_ELOSTAR); 
            this._ActMasters = new BlockActMaster(Definitions.FT_STAR_MASTER); 
            this._Blocks.Add(this._ActUserAuthorisation);
            this._Blocks.Add(this._ActMasters); 
        }

        /// <summary>
        /// The caller picks the device, but the version is still fixed at 1, as in the
        /// parameterless constructor.
        /// </summary>
        public FileActuatorElostarConfig(DeviceId deviceId)
            : base(deviceId, 1, enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG)
        {
            this._ActUserAuthorisation = new BlockActUserAuthorisation((ushort)Tags.TAG_AUTH_ELOSTAR); 
            this._ActMasters = new BlockActMaster(Definitions.FT_STAR_MASTER);
            this._Blocks.Add(this._ActUserAuthorisation);
            this._Blocks.Add(this._ActMasters); 
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Adds no handling of its own. Tag dispatch, block replacement and the logging of failed
        /// blocks all happen in the base class.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            base.HandleLoadedData(tag, data);
        }

        #endregion
    }

}

/*
 * Concrete configuration file for Elolegic actuators, tied to the ActEloConfig file type by its
 * attribute. Both constructors create and register the user authorisation and master blocks that
 * FileActuatorEloConfig reads. The extra properties pass straight through to the misc and security
 * blocks of the inherited configuration. Loading is left to the base classes, with an outer catch
 * that adds the stack trace to the log.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.SmartCom.Control;

    [ActuatorFileMapping(DTO.Actuator.FileType.ActEloConfig)]
    public sealed class FileActuatorElolegicConfig : FileActuatorEloConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether twin time terminal is enabled.
        /// </summary>
        public bool TwinTimeTerminalEnabled
        {
            get
            {
                return this._ActMisc.TwinTimeTerminalEnabled;
            }

            set
            {
                this._ActMisc.TwinTimeTerminalEnabled = value;
            }
        }

        /// <summary>
        ///  Authentication Validation Code
        /// </summary>
        public uint Avc
        {
            get
            {
                return this._BlockSecurity.Avc;
            }

            set
            {
                this._BlockSecurity.Avc = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Authentication Validation Code is enabled
        /// </summary>
        public bool AvcEnabled
        {
            get
            {
                return this._BlockSecurity.AvcEnabled;
            }

            set
            {
                this._BlockSecurity.AvcEnabled = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Avc Info is Available
        /// </summary>
        public bool AvcInfoAvailable
        {
            get
            {
                return this._BlockSecurity.AvcDataAvailable;
            }
        }

        /// <summary>
        ///  Gets or sets the mode module UID
        /// </summary>
        public Uid ModeModuleUid
        {
            get
            {
                return this._ActMisc.ModeModuleUid;
            }

            set
            {
                this._ActMisc.ModeModuleUid = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Mode Module Enabled
        /// </summary>
        public bool ModeModuleEnabled
        {
            // True when the mode module UID's PrimeValue is not zero; there is no setter, so it
            // changes only by assigning ModeModuleUid.
            get
            {
                return this._ActMisc.ModeModuleUid.PrimeValue != 0u;
            }
        }

        #region Construction

        /// <summary>
        /// The two blocks are created with the default authorisation tag and the prime master tag,
        /// then added after the blocks the base constructors registered. HandleLoadedData replaces
        /// them when matching tags are loaded.
        /// </summary>
        public FileActuatorElolegicConfig(DeviceId deviceId, int version)
            : base(deviceId, version, enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG)
        {
            this._ActUserAuthorisation = new BlockActUserAuthorisation((ushort)Tags.TAG_AUTH);
            this._ActMasters = new BlockActMaster(Definitions.FT_PRIME_MASTER); 
            this._Blocks.Add(this._ActUserAuthorisation);
            this._Blocks.Add(this._ActMasters); 
        }

        /// <summary>
        /// Uses the undefined actuator id and version 1, and sets up the blocks the same way as the
        /// other constructor.
        /// </summary>
        public FileActuatorElolegicConfig()
            : base(DeviceId.Undefined_Actuator, 1, enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG)
        {
            this._ActUserAuthorisation = new BlockActUserAuthorisation((ushort)Tags.TAG_AUTH);
            this._ActMasters = new BlockActMaster(Definitions.FT_PRIME_MASTER);
            this._Blocks.Add(this._ActUserAuthorisation);
            this._Blocks.Add(this._ActMasters); 
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes the block to the base handler; any exception that reaches this level is logged
        /// with its stack trace and is not rethrown.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                base.HandleLoadedData(tag, data);
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source + "\n" + ex.StackTrace);
            }
        }

		#endregion
	}

}

/*
 * Abstract base for partial configuration files that carry only a user authorisation block. The
 * constructor creates that block with the default authorisation tag and registers it. When a file
 * is loaded, HandleLoadedData replaces the block with the parsed one and sorts its list. The two
 * properties are read-only views of that block.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.SmartCom.Control;

    public abstract class FileActuatorPartialConfig : FileBase
    {
        internal BlockActUserAuthorisation _ActUserAuthorisation;

        /// <summary>
        /// Read-only; it returns the current block's list, which was sorted when the block was
        /// loaded.
        /// </summary>
        public PrimeKeyCollection UserAuthorisationList
        {
            get
            {
                return this._ActUserAuthorisation.AuthList;
            }
        }

        /// <summary>
        /// Passed straight through from the authorisation block; there is no setter.
        /// </summary>
        public int CurrentUserNbPartStructure
        {
            get
            {
                return this._ActUserAuthorisation.CurrentUserNbPartStructure;
            }
        }

        public FileActuatorPartialConfig(DeviceId deviceId, int version, enumFILETYPE type)
            : base(deviceId, version, type)
        {
            this._ActUserAuthorisation = new BlockActUserAuthorisation((ushort)Tags.TAG_AUTH);
            this._Blocks.Add(this._ActUserAuthorisation);
        }

        public override string ToString()
        {
            return base.ToString();
        }

        #region Methods
        /// <summary>
        /// The authorisation block is replaced and its list sorted; other tags go to FileBase.
        /// Exceptions are written to the debug log and not rethrown, so the caller is not told of
        /// the failure.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                switch (tag)
                {
                    // user authorisation
                    case (ushort)Tags.TAGG_USER_AUTH:
                        this._Blocks.Remove(this._ActUserAuthorisation);
                        this._ActUserAuthorisation = new BlockActUserAuthorisation(data);
                        this._ActUserAuthorisation.AuthList.Sort();
                        this._Blocks.Add(this._ActUserAuthorisation);
                        break;

                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source);
            }
        }

        #endregion
    }
}

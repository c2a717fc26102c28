/*
 * Serializable record of one master-data entry. It holds position, validity, transponder and
 * segment types, function and organisation levels, raw bytes, zone and an active flag. All
 * properties are unchecked auto-properties.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class MasterDataAnswer
    {
        #region Properties

        public Int32 Position { get; set; }
        public bool IsMasterDataValid { get; set; }
        public TxpType TxpType { get; set; }
        public LegicSegmentType SegmentType { get; set; }
        public FunctionLevel FunctionLevel { get; set; }
        public bool IsOrganisationLevelEnabled { get; set; }
        /// <summary>
        /// Read only when IsOrganisationLevelEnabled says so is left to callers; nothing here links
        /// the two.
        /// </summary>
        public OrganisationLevel OrganisationLevel { get; set; }
        public List<byte> MasterData { get; set; }
        public MasterTokenZone Zone { get; set; }
        public bool IsTheActiveMasterData { get; set; }

        #endregion
    }
}

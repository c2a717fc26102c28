/*
 * File identifiers grouped by card type under the comments above each group. The Master A, B and C
 * groups each leave seven IDs unnamed between SiteKeyPacket and SiteKeyInfo, and the later
 * application files start at 128.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    public enum FileType
    {
        // TMU
        SymelorCommonApplication = 0,
        SymelorCommonApplicationModifications = 1, // no usage

        // TPRIMARY
        MasterASiteKeyPacket = 2,
        /// <summary>
        /// The jump from 2 to 10 leaves 3 to 9 unnamed, and Master B (15 to 21) and Master C (31 to
        /// 37) have the same gap.
        /// </summary>
        MasterASiteKeyInfo = 10,
        MasterAParent = 11,
        MasterAMmsConfig = 12,
        MasterADealerInfo = 13,

        // TSECUNDARY
        MasterBSiteKeyPacket = 14,
        MasterBSiteKeyInfo = 22,
        MasterBParent = 23,
        MasterBMmsConfig = 24,
        MasterBDealerInfo = 25,

        // Gutschein
        DealerCard = 26,
        UpgradeCredits = 27,
        UpgradeLog = 28,
        UpgradeConfig = 29,

        // TUP
        MasterCSiteKeyPacket = 30,
        MasterCSiteKeyInfo = 38,
        MasterCParent = 39,
        MasterCMmsConfig = 40,
        MasterCSeal = 41,

        // TMS
        MasterTMarker = 42,
        MasterTId = 43,

        ActuatorStatus = 128,
        Cardlink = 129,
        Biometrics = 145,

        Identification = 161,
        LockerLock = 162,
        Traceback = 170,
        FreeSelection = 171
    }
}

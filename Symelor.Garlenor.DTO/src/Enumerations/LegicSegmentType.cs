/*
 * Byte codes for Legic segment types with several names per value. GamSegment through XamSegment,
 * LegicAccess and Unkown alias the base codes.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum LegicSegmentType : byte
    {
        AnyOrDeletedSegment = 0x00,
        GAM = 0x01,
        SAM = 0x02,
        IAM = 0x03,
        XAM = 0x04,
        DataSegment = 0x40,
        LegicAccessSegment = 0x50,
        AmPlusSegment = 0xC0,
        UnknownSegment = 0xFF,
        GamSegment = GAM,
        SamSegment = SAM,
        IamSegment = IAM,
        XamSegment = XAM,
        LegicAccess = LegicAccessSegment,
        Unkown = UnknownSegment,
        /// <summary>
        /// Codes 0x05 to 0x0D and 0x11 upward fill the gaps around GAM to XAM (1 to 4), 0x40, 0x50,
        /// 0xC0 and 0xFF without reusing any of them.
        /// </summary>
        System = 0x05,
        Standard = 0x06,
        CommonData = 0x07,
        KeyedReadProtection = 0x08,
        PrimaryStandardSegment = 0x09,
        SecondaryStandardSegment = 0x0A,
        SelectTokenIntermediate = 0x0B,
        NotApplicable = 0x0C,
        SegmentWithTransponderMappingAndCrc32 = 0x0D,
        UidSegment = 0x11,
        ReadOnlySegment = 0x12,
        // The segment classes ScanMediaTask tells cards by: the SAM and IAM segments 014 writes.
        WriteOnlySegment = SAM,
        /// <summary>
        /// PrivateReadOrWriteSegment equals IAM (3), just as WriteOnlySegment equals SAM (2), so a
        /// switch cannot list both names of either pair as separate cases.
        /// </summary>
        PrivateReadOrWriteSegment = IAM,
        CardMasterSegment = 0x15,
        BlankTagSegment = 0x16,
        UndefinedSegment = 0x17,
        ProtectedTagGeneral = 0x21,
        UserTagGeneral = 0x22,
        Terminal = 0x23,
        GeneralServices = 0x24,
        AccessTerminal = 0x25,
        AppLock = 0x31,
        AppMaster = 0x32,
        VasMac = 0x33,
        ApplicationStorage = 0x34,
        IdMac = 0x35,
        InformationRetail = 0x36,
    }
}

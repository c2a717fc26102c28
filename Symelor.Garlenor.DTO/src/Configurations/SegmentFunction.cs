/*
 * Byte codes for the function of each LEGIC segment, one code per segment kind from 0x01 to 0x0F,
 * each followed by a short alias. No member holds zero, so a default-initialised value matches no
 * segment function, and Enum.IsDefined returns false for it.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum SegmentFunction : byte
    {
        /// <summary>
        /// These are segment function codes 1 to 15.
        /// </summary>
        [LegicMediaCompatible]
        DataSegment                 = 0x01,
        [LegicMediaCompatible]
        LegicAccessSegment          = 0x02,
        [LegicMediaCompatible]
        ActuatorStatusSegment       = 0x03,
        [LegicMediaCompatible]
        AdvantidSegment             = 0x04,
        [LegicMediaCompatible]
        CardlinkSegment             = 0x05,
        [LegicMediaCompatible]
        IdentificationSegment       = 0x06,
        [LegicMediaCompatible]
        KghSegment                  = 0x07,
        [LegicMediaCompatible]
        SubDividedSegment           = 0x08,
        [LegicMediaCompatible]
        TracebackSegment            = 0x09,
        /// <summary>
        /// Lockerlock, Biometric and FreeSelection also exist as DESFire file functions but with
        /// other numbers: 0x0A, 0x0B and 0x0E here against 0x03, 0x05 and 0x08 there.
        /// </summary>
        [LegicMediaCompatible]
        LockerlockSegment           = 0x0A,
        [LegicMediaCompatible]
        BiometricSegment            = 0x0B,
        [LegicMediaCompatible]
        CustomIdentificationSegment = 0x0C,
        [LegicMediaCompatible]
        EdataIdentificationSegment  = 0x0D,
        [LegicMediaCompatible]
        FreeSelectionSegment        = 0x0E,
        [LegicMediaCompatible]
        OssSegment                  = 0x0F,
        /// <summary>
        /// Each short alias repeats a long name's byte, so the 15 aliases add no codes, and a value
        /// of 0x05 may print as either CardlinkSegment or CardLink.
        /// </summary>
        [LegicMediaCompatible]
        Data = DataSegment,
        [LegicMediaCompatible]
        Access = LegicAccessSegment,
        [LegicMediaCompatible]
        ActuatorStatus = ActuatorStatusSegment,
        [LegicMediaCompatible]
        AdvantID = AdvantidSegment,
        [LegicMediaCompatible]
        CardLink = CardlinkSegment,
        [LegicMediaCompatible]
        Ident = IdentificationSegment,
        [LegicMediaCompatible]
        KGH = KghSegment,
        [LegicMediaCompatible]
        SubDivided = SubDividedSegment,
        [LegicMediaCompatible]
        Traceback = TracebackSegment,
        [LegicMediaCompatible]
        LockerLock = LockerlockSegment,
        [LegicMediaCompatible]
        Biometric = BiometricSegment,
        [LegicMediaCompatible]
        CustomIdent = CustomIdentificationSegment,
        [LegicMediaCompatible]
        EDataIdent = EdataIdentificationSegment,
        [LegicMediaCompatible]
        FreeSelection = FreeSelectionSegment,
        [LegicMediaCompatible]
        OSS = OssSegment,
    }
}

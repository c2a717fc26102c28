/*
 * Byte codes 1 to 11 naming what kind of part each piece of a subdivided segment is, from data to
 * Oss. Numbering starts at 1, so zero, the default value of the type, names no part type; every
 * member carries the LegicMediaCompatible marker.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum SubDividedSegmentPartType : byte
    {
        [LegicMediaCompatible]
        DataSegment                 = 1,
        [LegicMediaCompatible]
        ActuatorStatusSegment       = 2,
        [LegicMediaCompatible]
        AdvantidSegment             = 3,
        [LegicMediaCompatible]
        CardlinkSegment             = 4,
        [LegicMediaCompatible]
        IdentificationSegment       = 5,
        [LegicMediaCompatible]
        KghSegment                  = 6,
        [LegicMediaCompatible]
        TracebackSegment            = 7,
        [LegicMediaCompatible]
        LockerlockSegment           = 8,
        [LegicMediaCompatible]
        BiometricSegment            = 9,
        [LegicMediaCompatible]
        FreeSelectionSegment        = 10,
        [LegicMediaCompatible]
        OssSegment                  = 11
    }
}

namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Byte codes for segment kinds; 0x00 also covers deleted segments and 0xFF marks an
    /// unrecognised segment.
    /// </summary>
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
        UnknownSegment = 0xFF
    }
}

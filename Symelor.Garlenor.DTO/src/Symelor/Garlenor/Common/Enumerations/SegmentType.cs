namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// How a transponder's data is organised, as a reader classifies it. Set by name only.
    /// </summary>
    public enum SegmentType
    {
        default_segment,
        Unknown,
        UndefinedSegment,
        UidSegment,
        ReadOnlySegment,
        WriteOnlySegment,
        PrivateReadOrWriteSegment,
        CardMasterSegment,
        BlankTagSegment,
        OneMasterOneApplication,
        Mifare,
        CustomIdentification
    }
}

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element 'CRC' of type 'enumCRC', GM related to subdivided segment parts that are associated with the segment identified by ' Segment index'.
    /// </summary>
    public enum CrcType : byte
    {
        /// <summary>
        /// Values 0 to 2 select the CRC width.
        /// </summary>
        NoCrcCheck = 0,
        Crc8Bit = 1,
        Crc16Bit = 2,
        NoCrc = NoCrcCheck,
        None = NoCrcCheck,
        CCITT = Crc16Bit,
        StoreFlag = 3,
        Sum16Bit = 4,
        UIDbased = 5,
    }
}

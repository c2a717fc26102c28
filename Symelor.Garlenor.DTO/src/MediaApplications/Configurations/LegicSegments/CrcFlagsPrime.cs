namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element 'CrcFlags' of type 'enumCrcFlagsPrime'.
    /// </summary>
    public enum CrcFlagsPrime : byte
    {
        /// <summary>
        /// AllOn 3 is StampOn 1 and WrpWrcRcOn 2 combined.
        /// </summary>
        AllOff = 0,
        StampOn = 1,
        WrpWrcRcOn = 2,
        AllOn = 3,
        Crc16 = 4,
    }
}

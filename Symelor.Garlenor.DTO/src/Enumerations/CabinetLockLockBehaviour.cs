namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Stored as int, unlike the byte-backed actuator enums.
    /// </summary>
    public enum CabinetLockLockBehaviour : int
    {
        /// <summary>Operation with media. Locking changes existing access rights.</summary>
        AuthorizedMedia = 0,
        /// <summary>Locking is possible by pressing the close switch.</summary>
        Everyone = 1,
        Allow_Open = Everyone,
        Force_Closed = AuthorizedMedia,
    }
}

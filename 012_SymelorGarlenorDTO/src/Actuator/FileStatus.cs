namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum FileStatus : byte
    {
        /// <summary>
        /// Zero means no transfer step has happened yet.
        /// </summary>
        [PD1460Compatible] Undefined = 0,
        [PD1460Compatible] Downloaded = 1,
        [PD1460Compatible] Exported = 2,
        [PD1460Compatible] Imported = 3,
    }
}

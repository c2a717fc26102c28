/*
 * Defines a byte-backed status for file transfer steps, with four distinct values from 0 to 3 and
 * alias names that reuse those values.
 */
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
        /// <summary>
        /// Each alias equals an earlier member, so New and Valid are both 1 and cannot be told
        /// apart at runtime.
        /// </summary>
        [PD1460Compatible] Unknown = Undefined,
        [PD1460Compatible] New = Downloaded,
        [PD1460Compatible] Valid = Downloaded,
        [PD1460Compatible] ConfigOk = Exported,
        [PD1460Compatible] UploadOk = Imported,
        [PD1460Compatible] Stored = Imported,
    }
}

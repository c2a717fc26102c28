/*
 * Two byte codes for file protection, each with a second alias name, all marked PD1364Compatible.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    public enum FileProtection : byte
    {
        /// <summary>
        /// Zero means writable.
        /// </summary>
        [PD1364Compatible]
        FileAccessReadWrite = 0,
        [PD1364Compatible]
        FileAccessReadOnly = 1,
        /// <summary>
        /// Aliases share the byte value, so NotProtected equals FileAccessReadWrite and ToString
        /// may print either name.
        /// </summary>
        [PD1364Compatible]
        NotProtected = FileAccessReadWrite,
        [PD1364Compatible]
        ProtectedByDigitalSignature = FileAccessReadOnly,
    }
}

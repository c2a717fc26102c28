namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum TransferStatusMessage : byte
    {
        /// <summary>
        /// Zero means no error.
        /// </summary>
        [PD1460Compatible] [PD1364Compatible] None = 0,
        [PD1460Compatible] [PD1364Compatible] Reserved = 1,
        [PD1460Compatible] [PD1364Compatible] ChunkNotFound = 2,
        [PD1460Compatible] [PD1364Compatible] ErrPermission = 3,
        [PD1460Compatible] [PD1364Compatible] ErrLogin = 4,
        [PD1460Compatible] [PD1364Compatible] VersionConflict = 5,
        /// <summary>
        /// ChunkError and NameConflict are marked only for the older protocol.
        /// </summary>
        [PD1364Compatible] ChunkError = 6,
        [PD1460Compatible] [PD1364Compatible] HwConflict = 7, // mismatch between file and actuator hardware version / serial number
        [PD1460Compatible] [PD1364Compatible] UserAborted = 8, // UserAborted == actuator not connected
        [PD1460Compatible] [PD1364Compatible] NotSupported = 9,
        [PD1364Compatible] NameConflict = 10,
        /// <summary>
        /// GuidConflict and the values after it are marked only for the newer protocol.
        /// </summary>
        [PD1460Compatible] GuidConflict = 11, // mismatch between file GUID and targeted actuator GUID
        [PD1460Compatible] WrongSystemLevel = 12, // try to downgrade below minimum valid system level of actuator
        [PD1460Compatible] NotLicenced = 13, // "product key" mismatch / Try to download any file but the file downloaded the first time (will be a firmware binary for existing actuators, or a config for new actuators (serial number starting with 40xxx))
    }
}

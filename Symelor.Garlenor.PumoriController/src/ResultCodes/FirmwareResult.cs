/*
 * Byte result codes of the firmware service; each name from ProgrammerNotFound on is one above the
 * same name in UpdateStatusCode.
 */
namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result code for firmware service.
    /// </summary>
    internal enum FirmwareResult : byte
    {
        Successful = 0,
        PermissionDenied = 1,
        ProgrammerNotFound = 2,
        TimeOut = 3,
        UserCancelled = 4,
        PeerAbort = 5,
        DriverError = 6,
        IncompatibleFirmware = 7,
        FileNotAccessible = 8
    }
}

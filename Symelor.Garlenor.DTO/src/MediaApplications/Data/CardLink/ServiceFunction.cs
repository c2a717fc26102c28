/*
 * Byte service functions Blacklist 0 and BoxLock 2; value 1 has no name.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    public enum ServiceFunction : byte
    {
        Blacklist = 0,
        BoxLock = 2
    }
}

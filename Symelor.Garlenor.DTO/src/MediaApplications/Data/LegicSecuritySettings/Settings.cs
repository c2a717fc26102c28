/*
 * Byte settings with a single named value, Enabled (0x01).
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings
{
    public enum Settings : byte
    {
        Enabled = 0x01
    }
}

/*
 * Settings of a Mifare Classic application: a 16-bit ID, a read-only index, and the applied site
 * key with its priority bytes and MADless bitfield.
 */
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    public interface IClassicApplicationSettings
    {
        ushort ApplicationId { get; set; }
        ushort ApplicationIndex { get; }
        ApplyingKeyType ApplyingSiteKey { get; set; }
        byte[] SiteKeyPriority { get; set; }
        byte[] MADlessBitfield { get; set; }
    }
}

/*
 * Settings of a DESFire application: a read-only uint application ID, a file ID and an index, plus
 * a settable applied site key and key priority.
 */
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public interface IDesFireApplicationSettings
    {
        // ----- Properties -----
        uint ApplicationId { get; }
        int FileId { get; }
        ushort ApplicationIndex { get; }
        ApplyingKeyType ApplyingSiteKey { get; set; }
        byte[] SiteKeyPriority { get; set; }
    }
}

/*
 * Extends the DESFire create settings with the Size for files that need one.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public interface IDesFireDataCreateApplicationSettings : IDesFireCreateApplicationSettings
    {
        // ----- Properties -----
        int Size { get; }
    }
}

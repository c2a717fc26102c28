/*
 * Adds the size and the maintenance key needed to create a Classic application.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    public interface IClassicCreateApplicationSettings : IClassicApplicationSettings
    {
        int Size { get; }
        byte[] MaintenanceKey { get; set; }
    }
}

/*
 * Extends the DESFire create settings with a record size and a record count for the record file
 * types.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public interface IDesFireRecordCreateApplicationSettings : IDesFireCreateApplicationSettings
    {
        // ----- Properties -----
        int RecordSize { get; }
        int NumberOfRecords { get; }
    }
}

/*
 * DESFire file types 0 to 4, each with a second name, such as StandardFile for Data and ValueFile
 * for Value (2).
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public enum DesFireFileType
    {
        Data = 0,
        Backup = 1,
        Value = 2,
        LinearRecord = 3,
        CyclicRecord = 4,
        StandardFile = Data,
        BackupDataFile = Backup,
        ValueFile = Value,
        LinearRecordFile = LinearRecord,
        CyclicRecordFile = CyclicRecord,
    }
}

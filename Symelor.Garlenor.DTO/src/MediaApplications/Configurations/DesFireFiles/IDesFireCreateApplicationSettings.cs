/*
 * Adds what creating a DESFire file needs: the encryption mode, the file type, four key indexes
 * for read, write, read-write and change-access rights, the unauthenticated create/delete switch
 * and the maintenance key.
 */
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public interface IDesFireCreateApplicationSettings : IDesFireApplicationSettings
    {
        EncryptionType Encryption { get; }
        DesFireFileType FileType { get; }
        int ReadAccessKeyIndex { get; }
        int WriteAccessKeyIndex { get; }
        int ReadWriteAccessKeyIndex { get; }
        int ChangeAccessRightsKeyIndex { get; }
        bool CreateDeleteFilesWithoutAuthentication { get; }
        byte[] MaintenanceKey { get; }
    }
}

/*
 * Gives file-system commands one shared service object for address 0x14, created and registered
 * with ServiceManager on the first access to Instance.
 */
namespace Symelor.Garlenor.PumoriController.Services.FileSystem
{
    internal class FileSystemService : Service
    {
        internal const byte SAPI = 0x14;    // 20
        internal override byte Sapi => SAPI;

        internal static FileSystemService Instance
        {
            get
            {
                // Creation and registration happen together, so later reads return the same object
                // without registering it again.
                if (_Instance == null)
                {
                    _Instance = new FileSystemService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }

                return _Instance;
            }
        }
        private static FileSystemService _Instance;

        private FileSystemService()
        {
        }
    }
}

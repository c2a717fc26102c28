/*
 * Provides image-resource commands with a single service for address 0x17, created and registered
 * with ServiceManager when Instance is first read.
 */
namespace Symelor.Garlenor.PumoriController.Services.ImageResources
{
    internal class ImageResourcesService : Service
    {
        internal const byte SAPI = 0x17;    // 23
        internal override byte Sapi => SAPI;

        internal static ImageResourcesService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Creation and registration happen together, so later reads reuse the object
                    // without registering it again.
                    _Instance = new ImageResourcesService();

                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }

                return _Instance;
            }
        }

        private static ImageResourcesService _Instance;

        private ImageResourcesService()
        {
        }
    }
}

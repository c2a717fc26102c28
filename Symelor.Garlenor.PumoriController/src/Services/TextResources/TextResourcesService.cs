/*
 * A lazily created text resources service singleton: the first read of Instance creates it and
 * registers it with the ServiceManager under SAPI 24, which Sapi also reports.
 */
namespace Symelor.Garlenor.PumoriController.Services.TextResources
{
    class TextResourcesService : Service
    {
        internal const byte SAPI = 24;

        private static TextResourcesService _Instance;

        internal static TextResourcesService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TextResourcesService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        internal override byte Sapi => SAPI;

        /// <summary>
        /// The constructor is private by default, so Instance is the way to obtain the service.
        /// </summary>
        TextResourcesService()
        {

        }
    }
}

/*
 * Creates the clock service on the first read of Instance and registers it with ServiceManager
 * under SAPI 39, so frames for that SAPI reach the clock commands. The clock commands get the
 * service through Instance.
 */
namespace Symelor.Garlenor.PumoriController.Services.Clock
{
    internal class ClockService : Service
    {
        #region Garlenor Service Layer Constants

        internal const byte SAPI = 39;

        #endregion

        #region Properties

        internal override byte Sapi
        {
            get
            {
                return SAPI;
            }
        }

        private static ClockService _Instance;
        internal static ClockService Instance
        {
            get
            {
                // Creation is lazy and unlocked. Until something reads Instance, ServiceManager
                // has no entry for SAPI 39 and drops frames carrying it.
                if (_Instance == null)
                {
                    _Instance = new ClockService();
                    ServiceManager.Instance.AddService(_Instance, ClockService.SAPI);
                }
                return _Instance;
            }
        }
        #endregion

        private ClockService()
        {
        }
    }
}

/*
 * A lazily created system reset service singleton that registers itself with the ServiceManager
 * under SAPI 37 on first access of Instance, and that reports the same SAPI.
 */
namespace Symelor.Garlenor.PumoriController.Services.SystemReset
{
    class SystemResetService : Service
    {
        internal const byte SAPI = 37;

        static SystemResetService _Instance;

        internal static SystemResetService Instance
        {
            get
            {
                // Registration happens only together with creation, so later accesses do not add
                // the service again.
                if (_Instance == null)
                {
                    _Instance = new SystemResetService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        internal override byte Sapi => SAPI;

        SystemResetService()
        {

        }
    }
}

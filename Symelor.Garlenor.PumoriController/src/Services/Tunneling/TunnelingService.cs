/*
 * Singleton for the tunneling service, SAPI 0x06. It registers with ServiceManager on first
 * access, so that replies to PayloadCommand are routed to it.
 */
namespace Symelor.Garlenor.PumoriController.Services.Tunneling
{
    internal class TunnelingService : Service
    {
        #region Garlenor Service Layer Constants

        internal const byte SAPI = 0x06;

        #endregion

        #region Properties

        internal override byte Sapi
        {
            get
            {
                return SAPI;
            }
        }

        private static TunnelingService _Instance;
        internal static TunnelingService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Registration happens only on this first read; a second AddService for the
                    // same SAPI would throw.
                    _Instance = new TunnelingService();
                    ServiceManager.Instance.AddService(_Instance, TunnelingService.SAPI);
                }
                return _Instance;
            }
        }
        #endregion

        private TunnelingService()
        {
        }
    }
}

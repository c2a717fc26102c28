/*
 * Supplies firmware commands with one shared service for address 0x26, built and registered with
 * ServiceManager the first time Instance is read.
 */
namespace Symelor.Garlenor.PumoriController.Services.Firmware
{
    internal class FirmwareService : Service
    {
        internal const byte SAPI = 0x26;    // 38
        internal override byte Sapi => SAPI;

        internal static FirmwareService Instance
        {
            get
            {
                // Creation and registration happen together, so a second read returns the same
                // object without registering it again.
                if (_Instance == null)
                {
                    _Instance = new FirmwareService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }

                return _Instance;
            }
        }
        private static FirmwareService _Instance;

        private FirmwareService()
        {
        }
    }
}

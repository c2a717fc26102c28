/*
 * Chooses between the default RSSI setting, 0, and a user-defined one, 1.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum BluetoothRssiSelection : byte
    {
        [PD1460Compatible] Default = 0,
        [PD1460Compatible] UserDefined = 1,
    }
}

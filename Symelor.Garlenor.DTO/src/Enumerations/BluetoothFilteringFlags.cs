/*
 * Byte codes 0, 2 and 3 with no Flags attribute; the value 1 has no member.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum BluetoothFilteringFlags : byte
    {
        NoFiltersEnabled = 0x00,
        DevicesWithLegicConnect = 0x02,
        DevicesWithLegicConnectAndAdvertisingiPhones = 0x03,
    }
}

/*
 * Zero prefers RFID, and one prefers Bluetooth Low Energy.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum BluetoothCommunicationTechnologyPriority : byte
    {
        Rfid = 0,
        BluetoothLowEnergy = 1,
    }
}

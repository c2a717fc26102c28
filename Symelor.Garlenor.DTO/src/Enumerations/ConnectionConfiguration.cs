/*
 * Chooses between a USB and a COM connection, and UsbConnection is 0, the default value.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum ConnectionConfiguration
    {
        UsbConnection,
        ComConnection
    }
}

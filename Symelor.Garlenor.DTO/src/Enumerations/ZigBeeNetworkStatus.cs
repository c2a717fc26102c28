/*
 * ZigBee network states 0 to 4, running from standalone through gateway search and commissioning
 * to wireless mode.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum ZigBeeNetworkStatus : byte
    {
        StandaloneMode = 0x00,
        SearchGateway = 0x01,
        GatewayFound = 0x02,
        CommissioningSuccessful = 0x03,
        WirelessMode = 0x04
    }
}

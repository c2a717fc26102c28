/*
 * Records whether an IP address was not obtained, obtained by DHCP, or set manually.
 */
namespace Symelor.Shared.Drivers.TcpIp
{
    public enum IpAddressStatus { NotOptained, DhcpOptained, ManualOptained }
}

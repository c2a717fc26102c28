/*
 * Gives both server flags explicit values; SslpChgKeyReq is 0x01.
 */
namespace Symelor.Shared.Drivers.TcpIp
{
    public enum ServerFlag { SslpNone = 171, SslpChgKeyReq = 0x01 }
}

namespace Symelor.Shared.Drivers.TcpIp
{
    /// <summary>
    /// Enumeration diffrent Key Length
    /// </summary>
    public enum KeyLength { SSLP_AES_128, SSLP_AES_192, SSLP_AES_256 }
}

namespace Symelor.Shared.Drivers.TcpIp
{
    /// <summary>
    /// Enumeration diffrent return tyoe message
    /// </summary>
    public enum ReturnType { SslpSuccess, SslpNotInit, SslpHashError, SslpWrongLength, SslpDecryptError, SslpEncryptError }
}

namespace Symelor.Shared.Drivers.TcpIp
{
    /// <summary>
    /// Enumeration for different Token message
    /// </summary>
    public enum Token : int { SSLP_INIT_SESSION, SSLP_NO_OPERATION, SSLP_AUTHENTICATION, SSLP_KEY_CHANGED_CONF, SSLP_COMMUNICATION, SSLP_CLOSE_SESSION }
}

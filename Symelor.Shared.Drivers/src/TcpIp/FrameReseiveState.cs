namespace Symelor.Shared.Drivers.TcpIp
{
    /// <summary>
    /// Enumeration diffrent System states
    /// </summary>
    public enum FrameReseiveState { INIT_SESSION, KEY_CHANGED_CONF, COMMUNICATION, CLOSE_SESSION }
}

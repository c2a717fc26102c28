/*
 * Byte-backed header states. Values 0x00 to 0x03 describe the session, 0x10 to 0x12 an unsupported
 * or mismatched request, and 0x20 a device not ready.
 */
namespace Symelor.Shared.Drivers.TcpIp
{
    /// <summary>
    /// Enumeration diffrent Transport Header State
    /// </summary>
    public enum TransportHeaderState : byte
    {
        CONNECTED = 0x00, 
        WAIT_FOR_ACK = 0x01, 
        SESSION_CLOSED = 0x02, 
        PENALTY = 0x03, 
        PROTOCOL_VERSION_NOT_SUPPORTED = 0x10, 
        INTEGRITY_MISMATCH = 0x11, 
        TOKEN_NOT_SUPPORTED = 0x12, 
        DEVICE_NOT_READY = 0x20
    }
}

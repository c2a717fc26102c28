namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// First byte of an actuator command sent through the tunnel (the ping is 20).
    /// </summary>
    internal enum ActuatorCommandCode : byte
    {
        Info = 0x10,
        GetFrameLength = 0x11,
        Dump = 0x12
    }
}

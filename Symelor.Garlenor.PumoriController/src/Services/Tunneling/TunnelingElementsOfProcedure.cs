namespace Symelor.Garlenor.PumoriController.Services.Tunneling
{
    /// <summary>
    /// Opcodes of a payload sent through the tunnel (0x00/0x01 open and close the tunnel).
    /// </summary>
    internal enum TunnelingElementsOfProcedure : byte
    {
        SendPayload = 0x02,
        TunnelingCommandState = 0x03,
        ReceivedPayload = 0x04
    }
}

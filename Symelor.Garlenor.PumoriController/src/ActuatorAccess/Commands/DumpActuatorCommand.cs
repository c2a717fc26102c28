using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// <para>
    /// Requests a dump of the internal or external memory, the fabrication memory or the actuator's RAM area. The offset
    /// is relative, i.e. an offset of 0 refers to the beginning of the specified memory area.
    /// </para>
    /// 
    /// <para>
    /// After calling this command the ActuatorRequestsHandler must wait for an indication from the actuator. The
    /// indication might modify existing variables of the ActuatorRequestsHandler.
    /// </para>
    /// </summary>
    internal class DumpActuatorCommand : BaseActuatorCommand
    {
        /// <summary>
        /// Kept after construction, although payload byte 1 holds the same value.
        /// </summary>
        internal MemoryType MemoryType { get; private set; }

        public override int Timeout => 4000;

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="memoryType">The memory type.</param>
        /// <param name="offset">The offset for the start of the data.</param>
        /// <param name="numberOfBytes">The number of bytes that should be returned.</param>
        internal DumpActuatorCommand(MemoryType memoryType, uint offset, byte numberOfBytes)
        {
            MemoryType = memoryType;

            // Seven bytes: command code, memory type, a four-byte offset and a one-byte count. The
            // indexes below depend on this length.
            Payload = new byte[7];

            Payload[0] = (byte)ActuatorCommandCode.Dump;
            Payload[1] = (byte)memoryType;

            int index = 2;
            // Writes the offset at indexes 2 to 5, most significant byte first, so an offset of
            // 0x00000100 becomes 00 00 01 00.
            offset.ToByteArrayBigEndian(Payload, ref index);
            // A single byte caps one dump at 255 bytes. Larger areas need several commands with
            // increasing offsets.
            Payload[6] = numberOfBytes;
        }
    }
}

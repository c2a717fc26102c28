using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// This command defines the maximum frame length of one actuator command frame.
    /// </summary>
    internal class GetFrameLengthCommand : BaseActuatorCommand
    {
        /// <summary>
        /// Returns the maximum payload that the actuator can support during communication.
        /// </summary>
        internal ushort MaxFrameLength
        {
            get
            {
                // If nothing was received, or fewer than two bytes, the result is 0 and no
                // exception is thrown.
                if( ReceivedCommandData != null && ReceivedCommandData.Length >= 2 )
                {
                    int index = 0;
                    // The first two received bytes are read big-endian, so 0x01 0x00 gives 256.
                    return ReceivedCommandData.ToUInt16BigEndian(ref index);
                }

                return 0;
            }
        }

        public override int Timeout => 1000;

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        internal GetFrameLengthCommand() : base((byte)ActuatorCommandCode.GetFrameLength)
        {
        }
    }
}

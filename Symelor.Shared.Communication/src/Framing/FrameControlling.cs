using System;

namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Flags, so the values are distinct powers of two and can be combined in one byte.
    /// </summary>
    [Flags]
    public enum FrameControlling : byte
    {
        /// <summary>
        /// Frame sending is possible in manner of controlled frame sending
        /// </summary>
        SendControlled = 0x01,

        /// <summary>
        /// Frame sending is possible in manner of uncontrolled frame sending
        /// </summary>
        SendUnControlled = 0x02,

        /// <summary>
        /// If this flag is passed as Frame Controlling parameter, the frame controlling mode of the device connection is taken. This fag cannot send as device connection controlling type.
        /// </summary>
        TakeFrameControlling = 0x04,

        /// <summary>
        /// Other names of controlled frame sending, as callers use them.
        /// </summary>
        InternetFramingSts = SendControlled,
        Binary = SendControlled
    }
}

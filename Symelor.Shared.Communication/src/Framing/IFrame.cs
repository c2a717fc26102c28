using System;
using System.Collections.Generic;

namespace Symelor.Shared.Communication.Framing
{
    public interface IFrame
    {
        List<byte> FrameData { get; }
        TimeSpan ReceiveTimeout { get; }
        Object[] ParameterList { get; set; }
        /// <summary>
        /// Number of send attempts allowed for this frame.
        /// </summary>
        int Retries { get; set; }

        /// <summary>
        /// An Index value that will be managed by the command class.
        /// </summary>
        object FrameKey { get; set; }

        /// <summary>
        /// <c>true</c>, if frame should be sent as controlled frame, <c>false</c> if ist should be sent as uncontrolled frame. <c>null</c> takes api mode (if command or job wants to send the frame) from connection frame controlling.
        /// </summary>
        bool? IsControlled { get; set; }
    }
}

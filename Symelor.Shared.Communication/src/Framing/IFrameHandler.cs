using System;

namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Defines a delegate used to pass a new frame for sending.
    /// </summary>
    /// <param name="frame"></param>
    public delegate void SendFrameDelegate(IFrame frame);

    /// <summary>
    /// Base interface for a frame handler
    /// </summary>
    public interface IFrameHandler : IFrameControlling, IDisposable
    {
        /// <summary>
        /// Lower layered frame handler that is decorated with this frame handler
        /// </summary>
        /// <value>
        /// <c>null</c> if this is the lowest layer
        /// </value>
        IFrameHandler LowerLayeredFrameHandler { get; }

        /// <summary>
        /// Set or get frame controlling.
        /// </summary>
        FrameControlling FrameControlling { get; set; }
    }
}

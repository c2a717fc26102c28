using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the ZigBee information.
    /// </summary>
    public interface ILoadZigBeeInfo
    {
        /// <summary>
        /// Needs only the base context; the outcome comes back through executedHandler.
        /// </summary>
        void LoadZigBeeInfo(ContextBase context, EventHandler<ZigBeeInfoLoadedEventArgs> executedHandler);
    }
}

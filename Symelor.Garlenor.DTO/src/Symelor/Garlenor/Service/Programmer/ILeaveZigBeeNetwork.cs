using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Leaving the ZigBee network.
    /// </summary>
    public interface ILeaveZigBeeNetwork
    {
        /// <summary>
        /// Needs only the base context; the outcome comes back through executedHandler.
        /// </summary>
        void LeaveZigBeeNetwork(ContextBase context, EventHandler<ZigBeeNetworkLeftEventArgs> executedHandler);
    }
}

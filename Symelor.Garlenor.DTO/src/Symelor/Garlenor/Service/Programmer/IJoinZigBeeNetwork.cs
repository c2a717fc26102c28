using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Joining a ZigBee network.
    /// </summary>
    public interface IJoinZigBeeNetwork
    {
        /// <summary>
        /// Needs only the base context; the outcome comes back through executedHandler.
        /// </summary>
        void JoinZigBeeNetwork(ContextBase context, EventHandler<ZigBeeNetworkJoinedEventArgs> executedHandler);
    }
}

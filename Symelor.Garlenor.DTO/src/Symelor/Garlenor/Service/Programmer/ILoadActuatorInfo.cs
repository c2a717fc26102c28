using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the information of the actuator in reach.
    /// </summary>
    public interface ILoadActuatorInfo
    {
        void LoadActuatorInfo(ContextBase context, EventHandler<ActuatorInfoLoadedEventArgs> executedHandler);
    }
}

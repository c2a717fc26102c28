using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Setting the clock of the actuator in reach.
    /// </summary>
    public interface ISaveActuatorClock
    {
        void SaveActuatorClock(ContextBase context, EventHandler<ActuatorClockSavedEventArgs> executedHandler);
    }
}

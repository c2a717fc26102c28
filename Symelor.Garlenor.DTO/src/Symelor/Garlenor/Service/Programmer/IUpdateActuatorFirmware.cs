using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Updating the firmware of the actuator in reach.
    /// </summary>
    public interface IUpdateActuatorFirmware
    {
        /// <summary>
        /// The outcome comes back through executedHandler.
        /// </summary>
        void UpdateActuatorFirmware(UpdateActuatorFirmwareContext context, EventHandler<ActuatorFirmwareUpdatedEventArgs> executedHandler);
        /// <summary>
        /// Also takes an executingHandler, which is called while the update runs.
        /// </summary>
        void UpdateActuatorFirmware(UpdateActuatorFirmwareContext context, EventHandler<ActuatorFirmwareUpdatedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

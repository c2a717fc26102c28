using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// The PIN protection of the programmer.
    /// </summary>
    public interface IPinProtection
    {
        /// <summary>
        /// Raised on its own, apart from the handlers passed to the methods below.
        /// </summary>
        event EventHandler<PinStateChangedEventArgs> PinStateChanged;
        /// <summary>
        /// The outcome comes back as ShowPinEnterDialogEventArgs.
        /// </summary>
        void CheckPin(CheckPinContext context, EventHandler<ShowPinEnterDialogEventArgs> executedHandler);
        /// <summary>
        /// Takes only the base context, with no PIN argument.
        /// </summary>
        void RemovePin(ContextBase context, EventHandler<RemovePinEventArgs> executedHandler);
        void SetPin(SetPinContext context, EventHandler<SetPinEventArgs> executedHandler);
    }
}

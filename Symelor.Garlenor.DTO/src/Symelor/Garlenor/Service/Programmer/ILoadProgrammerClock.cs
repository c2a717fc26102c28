using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the clock of the programmer.
    /// </summary>
    public interface ILoadProgrammerClock
    {
        void LoadProgrammerClock(ContextBase context, EventHandler<ProgrammerClockLoadedEventArgs> executedHandler);
    }
}

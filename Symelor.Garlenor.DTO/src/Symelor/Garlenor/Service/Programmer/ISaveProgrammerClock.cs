using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Setting the clock of the programmer.
    /// </summary>
    public interface ISaveProgrammerClock
    {
        void SaveProgrammerClock(SaveClockContext context, EventHandler<ProgrammerClockSavedEventArgs> executedHandler);
    }
}

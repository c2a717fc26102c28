using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the information of the programmer.
    /// </summary>
    public interface ILoadProgrammerInfo
    {
        void LoadProgrammerInfo(ContextBase context, EventHandler<ProgrammerInfoLoadedEventArgs> executedHandler);
    }
}

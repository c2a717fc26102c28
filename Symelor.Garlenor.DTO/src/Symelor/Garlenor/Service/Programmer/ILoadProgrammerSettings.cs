using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the settings of the programmer.
    /// </summary>
    public interface ILoadProgrammerSettings
    {
        void LoadProgrammerSettings(ContextBase context, EventHandler<ProgrammerSettingsLoadedEventArgs> executedHandler);
    }
}

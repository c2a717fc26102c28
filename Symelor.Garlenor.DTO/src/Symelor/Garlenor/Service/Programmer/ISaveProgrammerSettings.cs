using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Writing the settings of the programmer.
    /// </summary>
    public interface ISaveProgrammerSettings
    {
        void SaveProgrammerSettings(SaveProgrammerSettingsContext context, EventHandler<ProgrammerSettingsSavedEventArgs> executedHandler);
    }
}

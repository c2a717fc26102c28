using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Importing a file from an actuator to the programmer.
    /// </summary>
    public interface IImportFile
    {
        void ImportFile(ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler);
        void ImportFile(ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Exporting a file from the programmer to an actuator.
    /// </summary>
    public interface IExportFile
    {
        void ExportFile(ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler);
        void ExportFile(ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

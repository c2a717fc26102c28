using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Deleting files on the programmer.
    /// </summary>
    public interface IDeleteFiles
    {
        /// <summary>
        /// The outcome comes back through executedHandler.
        /// </summary>
        void DeleteFiles(DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler);
        /// <summary>
        /// Also takes an executingHandler, which is called while the deletion runs.
        /// </summary>
        void DeleteFiles(DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

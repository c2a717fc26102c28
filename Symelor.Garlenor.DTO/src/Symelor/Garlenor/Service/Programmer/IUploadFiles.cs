using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Fetching files from the programmer.
    /// </summary>
    public interface IUploadFiles
    {
        /// <summary>
        /// Fetches from the programmer, the opposite of DownloadFiles.
        /// </summary>
        void UploadFiles(UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler);
        /// <summary>
        /// The executingHandler receives FileTransferingEventArgs while the transfer runs.
        /// </summary>
        void UploadFiles(UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler);
    }
}

using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Sending files to the programmer.
    /// </summary>
    public interface IDownloadFiles
    {
        /// <summary>
        /// Download means toward the programmer; UploadFiles goes the other way.
        /// </summary>
        void DownloadFiles(DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler);
        /// <summary>
        /// The executingHandler receives FileTransferingEventArgs while the transfer runs.
        /// </summary>
        void DownloadFiles(DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler);
    }
}

/*
 * Translates command results from uploading files into UploadFilesResult values and wraps them in
 * FilesUploadedEventArgs. The converter is created once, on the first Instance read. Its
 * constructor maps four file-system codes with ExecutionResult.Error onto two memory-card results.
 * UnspecifiedError is the general-error value and FilesUploadOk the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;


namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class UploadFilesResultConverter : ResultConverter<UploadFilesResult, FilesUploadedEventArgs>
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one converter.
        /// </summary>
        private static UploadFilesResultConverter _Instance;


        protected override UploadFilesResult SpecificGeneralErrorResult
        {
            get
            {
                return UploadFilesResult.UnspecifiedError;
            }
        }
        protected override UploadFilesResult SpecificSuccessfulResult
        {
            get
            {
                return UploadFilesResult.FilesUploadOk;
            }
        }
        public static UploadFilesResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new UploadFilesResultConverter();
                }

                return _Instance;
            }
        }

        private UploadFilesResultConverter()
        {
            // A removed card and denied access both become MemoryCardNotAvailable.
            Add(CommandResult.FileSystemCardRemoved, ExecutionResult.Error, UploadFilesResult.MemoryCardNotAvailable);
            Add(CommandResult.FileSystemAccessDenied, ExecutionResult.Error, UploadFilesResult.MemoryCardNotAvailable);
            // An unformatted card and an invalid FAT type both become MemoryCardNotFormatted.
            Add(CommandResult.FileSystemNotFormatted, ExecutionResult.Error, UploadFilesResult.MemoryCardNotFormatted);
            Add(CommandResult.FileSystemInvalidFatType, ExecutionResult.Error, UploadFilesResult.MemoryCardNotFormatted);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments.
        /// </summary>
        protected override FilesUploadedEventArgs GetEventArgsInternal(ResultPair<UploadFilesResult> resultPair)
        {
            FilesUploadedEventArgs e = new FilesUploadedEventArgs()
            {
                 GeneralResult = resultPair.GeneralResult,
                 SpecificResult = resultPair.SpecificResult,
            };

            return e;
        }
    }
}

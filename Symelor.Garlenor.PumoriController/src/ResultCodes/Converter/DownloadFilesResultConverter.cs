/*
 * Translates CommandResult codes of the file download command into ExecutionResult and
 * DownloadFilesResult pairs, packed into FilesDownloadedEventArgs. Every entry in its table
 * carries ExecutionResult.MemoryError, so the DownloadFilesResult value is what separates the
 * cases. Lookups go through ResultConverter.Convert, where success and the shared general-error
 * table are checked before this table.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class DownloadFilesResultConverter : ResultConverter<DownloadFilesResult, FilesDownloadedEventArgs>
    {
        /// <summary>
        /// Returned for codes caught by the general-error table and for codes missing from the
        /// table below.
        /// </summary>
        protected override DownloadFilesResult SpecificGeneralErrorResult
        {
            get { return DownloadFilesResult.GeneralError; }
        }

        protected override DownloadFilesResult SpecificSuccessfulResult
        {
            get { return DownloadFilesResult.Successful; }
        }

        private static DownloadFilesResultConverter _Instance;

        /// <summary>
        /// Lazily created on first read, which is also when the constructor below fills the table.
        /// </summary>
        public static DownloadFilesResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DownloadFilesResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// A code may appear only once in this constructor, because Dictionary.Add throws
        /// ArgumentException on a repeated key and that would abort creation of Instance. Card
        /// removed, invalid drive and access denied give InvalidMemory.
        /// </summary>
        private DownloadFilesResultConverter()
        {
            // General Errors
            Add(CommandResult.FileSystemCardRemoved, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.InvalidMemory);
            Add(CommandResult.FileSystemInvalidDrive, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.InvalidMemory);
            Add(CommandResult.FileSystemAccessDenied, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.InvalidMemory);
            // Not-formatted, FAT-type, sector and media codes share MemoryFormatError.
            Add(CommandResult.FileSystemNotFormatted, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryFormatError);
            Add(CommandResult.FileSystemInvalidFatType, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryFormatError);
            Add(CommandResult.FileSystemInvalidSector, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryFormatError);
            Add(CommandResult.FileSystemInvalidMedia, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryFormatError);
            // Pre-command and file open-state codes, plus file-already-exists, share
            // FileTransferError.
            Add(CommandResult.FileSystemPreCommandNotExecuted, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.FileTransferError);
            Add(CommandResult.FileSystemFileNotOpen, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.FileTransferError);
            Add(CommandResult.FileSystemFileAlreadyOpen, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.FileTransferError);
            Add(CommandResult.FileSystemFileAlreadyExists, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.FileTransferError);
            // Memory-full, not-enough-memory and write-to-volume codes share MemoryMemoryFull.
            Add(CommandResult.FileSystemMemoryFull, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryMemoryFull);
            Add(CommandResult.FileSystemNotEnoughMemory, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryMemoryFull);
            Add(CommandResult.FileSystemErrorWritingToVolume, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryMemoryFull);
            // The only Task-prefixed code in this table; it gets its own MemoryValidationError
            // instead of joining a group.
            Add(CommandResult.TaskDownloadValidationError, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.MemoryValidationError);

            // Specific Errors
            Add(CommandResult.FileSystemInvalidDirectory, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemInvalidFileName, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemFileOrDirectoryNotFound, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemDuplicateName, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemEndOfFile, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemReservedError2, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemNotUsable, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemDirectoryNotEmpty, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemInitFunction, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemErrorReadingFromVolume, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            // CreateKeyPlanResultConverter maps this same code to MemoryBusy, so one code can
            // produce different specific results depending on the command.
            Add(CommandResult.FileSystemBusy, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemWriteProtected, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemDriveTooSmall, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemDriveTooLarge, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            // The key-plan creation converter maps this code to InvalidMemory, but here it becomes
            // NoMpcFileFound.
            Add(CommandResult.FileSystemSectorSizeNotSupported, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemPermissionDenied, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemCommandExecuting, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
            Add(CommandResult.FileSystemFrameIndexNotValid, DTO.Enumerations.ExecutionResult.MemoryError, DownloadFilesResult.NoMpcFileFound);
        }

        /// <summary>
        /// Builds the event arguments from the converted pair; ResultConverter.GetEventArgs adds
        /// the Message text for non-success codes.
        /// </summary>
        protected override FilesDownloadedEventArgs GetEventArgsInternal(ResultPair<DownloadFilesResult> resultPair)
        {
            var eventArgs = new FilesDownloadedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}

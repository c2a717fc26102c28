/*
 * Maps CommandResult codes of the delete-all-key-plans command to an ExecutionResult and
 * DeleteAllKeyPlansResult pair, returned as AllKeyPlansDeletedEventArgs. The constructor registers
 * three file-system codes, all as MemoryError. Any other non-success code falls to the
 * general-error table, or else to OtherError with DeleteAllKeyPlansResult.GeneralError.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class DeleteAllKeyPlansResultConverter : ResultConverter<DeleteAllKeyPlansResult, AllKeyPlansDeletedEventArgs>
    {
        protected override DeleteAllKeyPlansResult SpecificGeneralErrorResult
        {
            get { return DeleteAllKeyPlansResult.GeneralError; }
        }

        protected override DeleteAllKeyPlansResult SpecificSuccessfulResult
        {
            get { return DeleteAllKeyPlansResult.Successful; }
        }

        private static DeleteAllKeyPlansResultConverter _Instance;

        public static DeleteAllKeyPlansResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DeleteAllKeyPlansResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Card removal and access denial both surface as MemoryRemoved, so the specific result
        /// cannot tell them apart. Only the hex code in the event message still differs.
        /// </summary>
        private DeleteAllKeyPlansResultConverter()
        {
            // General Errors
            Add(CommandResult.FileSystemCardRemoved, DTO.Enumerations.ExecutionResult.MemoryError, DeleteAllKeyPlansResult.MemoryRemoved);
            Add(CommandResult.FileSystemAccessDenied, DTO.Enumerations.ExecutionResult.MemoryError, DeleteAllKeyPlansResult.MemoryRemoved);

            // Specific Errors
            Add(CommandResult.FileSystemFileOrDirectoryNotFound, DTO.Enumerations.ExecutionResult.MemoryError, DeleteAllKeyPlansResult.NoMpcFileFound);
        }

        /// <summary>
        /// Copies the pair into fresh event arguments; the error text is added later by
        /// ResultConverter.GetEventArgs.
        /// </summary>
        protected override AllKeyPlansDeletedEventArgs GetEventArgsInternal(ResultPair<DeleteAllKeyPlansResult> resultPair)
        {
            var eventArgs = new AllKeyPlansDeletedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}

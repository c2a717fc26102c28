/*
 * Maps CommandResult codes of the memory format command to an ExecutionResult and
 * FormatMemoryResult pair, returned as MemoryFormattedEventArgs. Only two codes are registered.
 * Other non-success codes resolve through the general-error table, or else to OtherError with
 * FormatMemoryResult.GeneralError.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class FormatMemoryResultConverter : ResultConverter<FormatMemoryResult, MemoryFormattedEventArgs>
    {
        protected override FormatMemoryResult SpecificGeneralErrorResult
        {
            get { return FormatMemoryResult.GeneralError; }
        }

        protected override FormatMemoryResult SpecificSuccessfulResult
        {
            get { return FormatMemoryResult.Successful; }
        }

        private static FormatMemoryResultConverter _Instance;

        public static FormatMemoryResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FormatMemoryResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Both registered codes map to MemoryRemovedDuringFormatting with MemoryError, so a card
        /// removal and an access denial look the same in the specific result.
        /// </summary>
        private FormatMemoryResultConverter()
        {
            // General Errors
            Add(CommandResult.FileSystemCardRemoved, DTO.Enumerations.ExecutionResult.MemoryError, FormatMemoryResult.MemoryRemovedDuringFormatting);
            Add(CommandResult.FileSystemAccessDenied, DTO.Enumerations.ExecutionResult.MemoryError, FormatMemoryResult.MemoryRemovedDuringFormatting);
        }

        /// <summary>
        /// Copies both halves of the pair; the Message is set afterwards by the base class.
        /// </summary>
        protected override MemoryFormattedEventArgs GetEventArgsInternal(ResultPair<FormatMemoryResult> resultPair)
        {
            var eventArgs = new MemoryFormattedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}

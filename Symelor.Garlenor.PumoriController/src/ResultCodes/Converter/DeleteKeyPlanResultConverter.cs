/*
 * Maps CommandResult codes of the single key-plan delete command to an ExecutionResult and
 * DeleteKeyPlanResult pair, returned as KeyPlanDeletedEventArgs. Its table matches the delete-all
 * converter except that a missing file yields FileNotFound. Lookups run through
 * ResultConverter.Convert after the success and general-error checks.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class DeleteKeyPlanResultConverter : ResultConverter<DeleteKeyPlanResult, KeyPlanDeletedEventArgs>
    {
        protected override DeleteKeyPlanResult SpecificGeneralErrorResult
        {
            get { return DeleteKeyPlanResult.GeneralError; }
        }

        protected override DeleteKeyPlanResult SpecificSuccessfulResult
        {
            get { return DeleteKeyPlanResult.Successful; }
        }

        private static DeleteKeyPlanResultConverter _Instance;

        public static DeleteKeyPlanResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DeleteKeyPlanResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Card removal and access denial both give MemoryRemoved, and all three entries carry
        /// ExecutionResult.MemoryError.
        /// </summary>
        private DeleteKeyPlanResultConverter()
        {
            // General Errors
            Add(CommandResult.FileSystemCardRemoved, DTO.Enumerations.ExecutionResult.MemoryError, DeleteKeyPlanResult.MemoryRemoved);
            Add(CommandResult.FileSystemAccessDenied, DTO.Enumerations.ExecutionResult.MemoryError, DeleteKeyPlanResult.MemoryRemoved);

            // Specific Errors
            Add(CommandResult.FileSystemFileOrDirectoryNotFound, DTO.Enumerations.ExecutionResult.MemoryError, DeleteKeyPlanResult.FileNotFound);
        }

        /// <summary>
        /// Builds fresh event arguments from the pair; Message stays unset here and is filled by
        /// the base class on failure.
        /// </summary>
        protected override KeyPlanDeletedEventArgs GetEventArgsInternal(ResultPair<DeleteKeyPlanResult> resultPair)
        {
            var eventArgs = new KeyPlanDeletedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}

/*
 * Maps CommandResult codes of the key-plan creation command to a general ExecutionResult and a
 * CreateKeyPlanResult, then wraps that pair in KeyPlanCreatedEventArgs. The private constructor
 * fills the base-class table when Instance is first read. ResultConverter.Convert consults that
 * table only after success and the shared general-error table have been ruled out.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class CreateKeyPlanResultConverter : ResultConverter<CreateKeyPlanResult, KeyPlanCreatedEventArgs>
    {
        /// <summary>
        /// Specific result paired with codes found in the shared general-error table, and with
        /// codes that appear in neither table.
        /// </summary>
        protected override CreateKeyPlanResult SpecificGeneralErrorResult
        {
            get { return CreateKeyPlanResult.GeneralError; }
        }

        protected override CreateKeyPlanResult SpecificSuccessfulResult
        {
            get { return CreateKeyPlanResult.Successful; }
        }

        private static CreateKeyPlanResultConverter _Instance;

        /// <summary>
        /// Created on first access, so the table below is built only when a caller first asks for
        /// this converter.
        /// </summary>
        public static CreateKeyPlanResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CreateKeyPlanResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Every entry here carries ExecutionResult.MemoryError, and the FAT-type and sector-size
        /// codes share InvalidMemory. FileSystemBusy yields MemoryBusy here, while
        /// DownloadFilesResultConverter maps the same code to NoMpcFileFound, because each subclass
        /// fills its own table.
        /// </summary>
        private CreateKeyPlanResultConverter()
        {
            // General Errors
            Add(CommandResult.FileSystemCardRemoved, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.MemoryRemovedDuringCreation);
            Add(CommandResult.FileSystemInvalidFatType, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.InvalidMemory);
            Add(CommandResult.FileSystemSectorSizeNotSupported, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.InvalidMemory);
            Add(CommandResult.TaskCreateKeyPlanExists, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.KeyPlanExists);
            Add(CommandResult.TaskCreateKeyPlanNotLoaded, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.KeyPlanNotLoaded);

            // Specific Errors
            Add(CommandResult.FileSystemBusy, DTO.Enumerations.ExecutionResult.MemoryError, CreateKeyPlanResult.MemoryBusy);
        }

        /// <summary>
        /// Copies both halves of the converted pair; ResultConverter.GetEventArgs sets the Message
        /// afterwards for non-success codes.
        /// </summary>
        protected override KeyPlanCreatedEventArgs GetEventArgsInternal(ResultPair<CreateKeyPlanResult> resultPair)
        {
            var eventArgs = new KeyPlanCreatedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}

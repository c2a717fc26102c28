/*
 * Translates command results of a file import into ImportFileResult values and
 * FileImportedEventArgs. The private constructor fills the base class's table through Add, pairing
 * each CommandResult with an ExecutionResult severity and a specific result. The overridden
 * properties name the specific values for general error and success, and GetEventArgsInternal
 * copies a finished result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="ImportFileResult"/>
    /// <list type="bullet">
    ///     <item><see cref="FileSystemResult"/></item>
    /// </list>
    /// </summary>
    internal class ImportFileResultConverter : ResultConverter<ImportFileResult, FileImportedEventArgs>
    {
        private static ImportFileResultConverter _Instance;

        protected override ImportFileResult SpecificGeneralErrorResult => ImportFileResult.GeneralError;

        protected override ImportFileResult SpecificSuccessfulResult => ImportFileResult.Successful;


        public static ImportFileResultConverter Instance
        {
            get
            {
                // Built on the first read and reused afterwards, so the table below is filled only
                // once.
                if (_Instance == null)
                {
                    _Instance = new ImportFileResultConverter();
                }

                return _Instance;
            }
        }


        private ImportFileResultConverter()
        {
            Add(CommandResult.RemoteActuatorNotLoggedIn, ExecutionResult.WarningWithErrorMessage, ImportFileResult.ActuatorNotLoggedIn);

            Add(CommandResult.RemoteActuatorCommunicationError, ExecutionResult.WarningWithErrorMessage, ImportFileResult.ActuatorCommunicationError);

            // Busy, read-only file, unspecified error and invalid info data all collapse into
            // UnspecifiedError, so the specific result cannot tell these four apart.
            Add(CommandResult.RemoteActuatorBusy, ExecutionResult.WarningWithErrorMessage, ImportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorFileIsReadOnly, ExecutionResult.WarningWithErrorMessage, ImportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorUnspecifiedError, ExecutionResult.WarningWithErrorMessage, ImportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorInfoDataInvalid, ExecutionResult.WarningWithErrorMessage, ImportFileResult.UnspecifiedError);
        }


        /// <summary>
        /// Returns new arguments on each call, with both halves of the pair copied unchanged.
        /// </summary>
        protected override FileImportedEventArgs GetEventArgsInternal(ResultPair<ImportFileResult> resultPair)
        {
            return new FileImportedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

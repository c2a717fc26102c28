/*
 * Translates command results of reading a key plan's content into LoadKeyPlanContentResult values
 * and KeyPlanContentLoadedEventArgs. The private constructor registers file-system failures
 * through the base class's Add, the overridden properties supply the general error and success
 * values, and GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadKeyPlanContentResult"/>
    /// <list type="bullet">
    ///     <item><see cref="FileSystemResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadKeyPlanContentResultConverter : ResultConverter<LoadKeyPlanContentResult, KeyPlanContentLoadedEventArgs>
    {
        private static LoadKeyPlanContentResultConverter _Instance;

        protected override LoadKeyPlanContentResult SpecificGeneralErrorResult => LoadKeyPlanContentResult.GeneralError;

        protected override LoadKeyPlanContentResult SpecificSuccessfulResult => LoadKeyPlanContentResult.Successful;


        public static LoadKeyPlanContentResultConverter Instance
        {
            get
            {
                // Built once on first access and reused afterwards.
                if (_Instance == null)
                {
                    _Instance = new LoadKeyPlanContentResultConverter();
                }

                return _Instance;
            }
        }


        private LoadKeyPlanContentResultConverter()
        {
            // An unspecified file overview error maps to UnspecifiedError and access denied maps
            // to AccessDenied; all four entries carry a warning-with-message severity.
            Add(CommandResult.FileOverviewUnspecifiedError, ExecutionResult.WarningWithErrorMessage, LoadKeyPlanContentResult.UnspecifiedError);

            Add(CommandResult.FileSystemAccessDenied, ExecutionResult.WarningWithErrorMessage, LoadKeyPlanContentResult.AccessDenied);

            // An unformatted file system and an invalid FAT type both report NotFormatted, so the
            // specific result does not distinguish them.
            Add(CommandResult.FileSystemNotFormatted, ExecutionResult.WarningWithErrorMessage, LoadKeyPlanContentResult.NotFormatted);
            Add(CommandResult.FileSystemInvalidFatType, ExecutionResult.WarningWithErrorMessage, LoadKeyPlanContentResult.NotFormatted);
        }


        protected override KeyPlanContentLoadedEventArgs GetEventArgsInternal(ResultPair<LoadKeyPlanContentResult> resultPair)
        {
            return new KeyPlanContentLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

/*
 * Translates command results of reading programmer settings into LoadProgrammerSettingsResult
 * values and ProgrammerSettingsLoadedEventArgs. The constructor registers the same two parameter
 * errors as the programmer info converter. The overridden properties name the general error and
 * success values, and GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadProgrammerSettingsResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ProgrammerReadParameterResult"/></item>
    ///     <item><see cref="OtherParametersResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadProgrammerSettingsResultConverter : ResultConverter<LoadProgrammerSettingsResult, ProgrammerSettingsLoadedEventArgs>
    {
        private static LoadProgrammerSettingsResultConverter _Instance;

        protected override LoadProgrammerSettingsResult SpecificGeneralErrorResult => LoadProgrammerSettingsResult.GeneralError;

        protected override LoadProgrammerSettingsResult SpecificSuccessfulResult => LoadProgrammerSettingsResult.Successful;


        public static LoadProgrammerSettingsResultConverter Instance
        {
            get
            {
                // Created on first access and reused on every later read.
                if (_Instance == null)
                {
                    _Instance = new LoadProgrammerSettingsResultConverter();
                }

                return _Instance;
            }
        }


        private LoadProgrammerSettingsResultConverter()
        {
            // An invalid parameter id and an unspecified parameter error both map to
            // UnspecifiedError with a warning-with-message severity, so the specific result hides
            // which one occurred.
            Add(CommandResult.ParameterInvalidId, ExecutionResult.WarningWithErrorMessage, LoadProgrammerSettingsResult.UnspecifiedError);
            Add(CommandResult.ParameterUnspecifiedError, ExecutionResult.WarningWithErrorMessage, LoadProgrammerSettingsResult.UnspecifiedError);
        }


        /// <summary>
        /// Returns fresh event arguments holding the pair's general and specific results.
        /// </summary>
        protected override ProgrammerSettingsLoadedEventArgs GetEventArgsInternal(ResultPair<LoadProgrammerSettingsResult> resultPair)
        {
            return new ProgrammerSettingsLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

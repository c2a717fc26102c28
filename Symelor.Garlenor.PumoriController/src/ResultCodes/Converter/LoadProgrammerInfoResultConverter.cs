/*
 * Translates command results of reading programmer parameters into LoadProgrammerInfoResult values
 * and ProgrammerInfoLoadedEventArgs. The private constructor registers parameter errors through
 * the base class's Add, the overridden properties give the general error and success values, and
 * GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadProgrammerInfoResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ProgrammerReadParameterResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadProgrammerInfoResultConverter : ResultConverter<LoadProgrammerInfoResult, ProgrammerInfoLoadedEventArgs>
    {
        private static LoadProgrammerInfoResultConverter _Instance;

        protected override LoadProgrammerInfoResult SpecificGeneralErrorResult => LoadProgrammerInfoResult.GeneralError;

        protected override LoadProgrammerInfoResult SpecificSuccessfulResult => LoadProgrammerInfoResult.Successful;


        public static LoadProgrammerInfoResultConverter Instance
        {
            get
            {
                // Constructed on first access; later reads reuse the same instance and table.
                if (_Instance == null)
                {
                    _Instance = new LoadProgrammerInfoResultConverter();
                }

                return _Instance;
            }
        }


        private LoadProgrammerInfoResultConverter()
        {
            // An invalid parameter id and an unspecified parameter error both become
            // UnspecifiedError with a warning-with-message severity, so the two cannot be told
            // apart afterwards.
            Add(CommandResult.ParameterInvalidId, ExecutionResult.WarningWithErrorMessage, LoadProgrammerInfoResult.UnspecifiedError);
            Add(CommandResult.ParameterUnspecifiedError, ExecutionResult.WarningWithErrorMessage, LoadProgrammerInfoResult.UnspecifiedError);
        }


        /// <summary>
        /// Builds new event arguments carrying both results of the pair.
        /// </summary>
        protected override ProgrammerInfoLoadedEventArgs GetEventArgsInternal(ResultPair<LoadProgrammerInfoResult> resultPair)
        {
            return new ProgrammerInfoLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

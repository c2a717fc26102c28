/*
 * Translates command results of listing key plans into LoadKeyPlansResult values and
 * KeyPlansLoadedEventArgs. The private constructor registers entries through the base class's Add,
 * the overridden properties name the general error and success values, and GetEventArgsInternal
 * copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadKeyPlansResult"/>
    /// <list type="bullet">
    ///     <item><see cref="FileSystemResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadKeyPlansResultConverter : ResultConverter<LoadKeyPlansResult, KeyPlansLoadedEventArgs>
    {
        private static LoadKeyPlansResultConverter _Instance;

        protected override LoadKeyPlansResult SpecificGeneralErrorResult => LoadKeyPlansResult.GeneralError;

        protected override LoadKeyPlansResult SpecificSuccessfulResult => LoadKeyPlansResult.Successful;


        public static LoadKeyPlansResultConverter Instance
        {
            get
            {
                // Created on first access and returned unchanged afterwards.
                if (_Instance == null)
                {
                    _Instance = new LoadKeyPlansResultConverter();
                }

                return _Instance;
            }
        }


        private LoadKeyPlansResultConverter()
        {
            // The single registered case is an unspecified file overview error, mapped to
            // UnspecifiedError with a warning-with-message severity.
            Add(CommandResult.FileOverviewUnspecifiedError, ExecutionResult.WarningWithErrorMessage, LoadKeyPlansResult.UnspecifiedError);
        }


        /// <summary>
        /// Copies the pair into new event arguments.
        /// </summary>
        protected override KeyPlansLoadedEventArgs GetEventArgsInternal(ResultPair<LoadKeyPlansResult> resultPair)
        {
            return new KeyPlansLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

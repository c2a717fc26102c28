/*
 * Translates command results of removing a PIN into PinProtectionResult values and
 * RemovePinEventArgs. It shares the result type with the set-PIN converter but has its own table,
 * filled through the base class's Add. GetEventArgsInternal copies a result pair into event
 * arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="PinProtectionResult"/>
    /// <list type="bullet">
    ///     <item><see cref="SecurityResult"/></item>
    /// </list>
    /// </summary>
    internal class ResetPinResultConverter : ResultConverter<PinProtectionResult, RemovePinEventArgs>
    {
        private static ResetPinResultConverter _Instance;

        protected override PinProtectionResult SpecificGeneralErrorResult => PinProtectionResult.GeneralError;

        protected override PinProtectionResult SpecificSuccessfulResult => PinProtectionResult.Successful;


        public static ResetPinResultConverter Instance
        {
            get
            {
                // Built on first access; every later read returns the same object.
                if(_Instance == null)
                {
                    _Instance = new ResetPinResultConverter();
                }

                return _Instance;
            }
        }


        private ResetPinResultConverter()
        {
            // A missing memory card keeps its own value, and an unspecified security error goes to
            // UnspecifiedError; both carry a warning-with-message severity.
            Add(CommandResult.SecurityMemoryCardNotAvailable, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.MemoryCardNotAvailable);

            Add(CommandResult.SecurityUnspecifiedError, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.UnspecifiedError);
        }


        /// <summary>
        /// Wraps the pair's results in new arguments for the remove-PIN event.
        /// </summary>
        protected override RemovePinEventArgs GetEventArgsInternal(ResultPair<PinProtectionResult> resultPair)
        {
            return new RemovePinEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

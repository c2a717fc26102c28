/*
 * Translates command results of entering or setting a PIN into PinProtectionResult values and
 * SetPinEventArgs. It uses the same result type as the reset-PIN converter with a different table,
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
    internal class SetPinResultConverter : ResultConverter<PinProtectionResult, SetPinEventArgs>
    {
        private static SetPinResultConverter _Instance;

        protected override PinProtectionResult SpecificGeneralErrorResult => PinProtectionResult.GeneralError;

        protected override PinProtectionResult SpecificSuccessfulResult => PinProtectionResult.Successful;


        public static SetPinResultConverter Instance
        {
            get
            {
                // Created on first access; later reads return the same instance.
                if (_Instance == null)
                {
                    _Instance = new SetPinResultConverter();
                }

                return _Instance;
            }
        }


        private SetPinResultConverter()
        {
            // No PIN set, wrong PIN, PIN already entered and missing memory card each keep a
            // distinct value; unlike the reset converter, no entry here yields UnspecifiedError.
            Add(CommandResult.SecurityNonePin, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.NoPinSet);
            Add(CommandResult.SecurityPinEnterWrong, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.Incorrect);
            Add(CommandResult.SecurityPinAlreadyEntered, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.PinAlreadyEntered);
            Add(CommandResult.SecurityMemoryCardNotAvailable, ExecutionResult.WarningWithErrorMessage, PinProtectionResult.MemoryCardNotAvailable);
        }


        /// <summary>
        /// Returns new arguments for the set-PIN event holding both results of the pair.
        /// </summary>
        protected override SetPinEventArgs GetEventArgsInternal(ResultPair<PinProtectionResult> resultPair)
        {
            return new SetPinEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

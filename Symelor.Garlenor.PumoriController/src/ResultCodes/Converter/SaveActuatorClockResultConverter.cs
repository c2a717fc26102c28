/*
 * Translates command results of setting an actuator's clock into SaveActuatorClockResult values
 * and ActuatorClockSavedEventArgs. The private constructor registers entries through the base
 * class's Add, the overridden properties supply the general error and success values, and
 * GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="SaveActuatorClockResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ActuatorSynchronizeTimeResult"/></item>
    /// </list>
    /// </summary>
    internal class SaveActuatorClockResultConverter : ResultConverter<SaveActuatorClockResult, ActuatorClockSavedEventArgs>
    {
        private static SaveActuatorClockResultConverter _Instance;

        protected override SaveActuatorClockResult SpecificGeneralErrorResult => SaveActuatorClockResult.GeneralError;

        protected override SaveActuatorClockResult SpecificSuccessfulResult => SaveActuatorClockResult.Successful;


        public static SaveActuatorClockResultConverter Instance
        {
            get
            {
                // Created on first access and reused for all later reads.
                if (_Instance == null)
                {
                    _Instance = new SaveActuatorClockResultConverter();
                }

                return _Instance;
            }
        }


        private SaveActuatorClockResultConverter()
        {
            // Not logged in and RemoteActuatorSpcInvalid each get their own specific value, both
            // with a warning-with-message severity, so callers can tell them apart from other
            // failures.
            Add(CommandResult.RemoteActuatorNotLoggedIn, ExecutionResult.WarningWithErrorMessage, SaveActuatorClockResult.MagnetmanActuatorNotLoggedIn);

            Add(CommandResult.RemoteActuatorSpcInvalid, ExecutionResult.WarningWithErrorMessage, SaveActuatorClockResult.MagnetmanActuatorSpcInvalid);
        }


        /// <summary>
        /// Copies the pair's general and specific results into new event arguments.
        /// </summary>
        protected override ActuatorClockSavedEventArgs GetEventArgsInternal(ResultPair<SaveActuatorClockResult> resultPair)
        {
            return new ActuatorClockSavedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

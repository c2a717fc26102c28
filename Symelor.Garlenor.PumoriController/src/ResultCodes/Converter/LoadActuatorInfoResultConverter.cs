/*
 * Translates command results of reading actuator info into LoadActuatorInfoResult values and
 * ActuatorInfoLoadedEventArgs. The private constructor registers entries through the base class's
 * Add, the overridden properties name the general error and success values, and
 * GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadActuatorInfoResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ActuatorInfoResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadActuatorInfoResultConverter : ResultConverter<LoadActuatorInfoResult, ActuatorInfoLoadedEventArgs>
    {
        private static LoadActuatorInfoResultConverter _Instance;

        protected override LoadActuatorInfoResult SpecificGeneralErrorResult => LoadActuatorInfoResult.GeneralError;

        protected override LoadActuatorInfoResult SpecificSuccessfulResult => LoadActuatorInfoResult.Successful;



        public static LoadActuatorInfoResultConverter Instance
        {
            get
            {
                // Created on first access; every later read returns the same instance.
                if (_Instance == null)
                {
                    _Instance = new LoadActuatorInfoResultConverter();
                }

                return _Instance;
            }
        }


        private LoadActuatorInfoResultConverter()
        {
            // Only a communication error has its own entry, mapped to CommunicationError with a
            // warning-with-message severity.
            Add(CommandResult.RemoteActuatorCommunicationError, ExecutionResult.WarningWithErrorMessage, LoadActuatorInfoResult.CommunicationError);
        }


        /// <summary>
        /// Wraps the pair's general and specific results in fresh event arguments.
        /// </summary>
        protected override ActuatorInfoLoadedEventArgs GetEventArgsInternal(ResultPair<LoadActuatorInfoResult> resultPair)
        {
            return new ActuatorInfoLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

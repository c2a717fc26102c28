/*
 * Translates command results of joining a ZigBee network into JoinZigBeeNetworkResult values and
 * ZigBeeNetworkJoinedEventArgs. The private constructor registers each CommandResult with a
 * severity and a specific result through the base class's Add. The overridden properties supply
 * the general error and success values, and GetEventArgsInternal copies a result pair into event
 * arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="JoinZigBeeNetworkResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ZigBeeJoinResult"/></item>
    /// </list>
    /// </summary>
    internal class JoinZigBeeNetworkResultConverter : ResultConverter<JoinZigBeeNetworkResult, ZigBeeNetworkJoinedEventArgs>
    {
        private static JoinZigBeeNetworkResultConverter _Instance;

        protected override JoinZigBeeNetworkResult SpecificGeneralErrorResult => JoinZigBeeNetworkResult.GeneralError;

        protected override JoinZigBeeNetworkResult SpecificSuccessfulResult => JoinZigBeeNetworkResult.Successful;


        public static JoinZigBeeNetworkResultConverter Instance
        {
            get
            {
                // Constructed on first access; later reads return the same object and its table.
                if (_Instance == null)
                {
                    _Instance = new JoinZigBeeNetworkResultConverter();
                }

                return _Instance;
            }
        }


        private JoinZigBeeNetworkResultConverter()
        {
            // Six join failures are registered as non-fatal errors and all end in GeneralError,
            // the same value SpecificGeneralErrorResult returns, so they cannot be told apart in
            // the specific result.
            Add(CommandResult.RemoteActuatorJoinUnknownError, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);


            Add(CommandResult.RemoteActuatorCommunicationError, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);
            Add(CommandResult.RemoteActuatorJoinCommandFailed, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);
            Add(CommandResult.RemoteActuatorJoinCommissioningFailed, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);
            Add(CommandResult.RemoteActuatorJoinCommissioningNotFinished, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);
            Add(CommandResult.RemoteActuatorJoinEmberNotConnected, ExecutionResult.NonFatalError, JoinZigBeeNetworkResult.GeneralError);


            // No network found is the one entry here with a warning-with-message severity and its
            // own CouldNotConnect value, which lets callers react to it separately.
            Add(CommandResult.RemoteActuatorJoinNoNetworkFound, ExecutionResult.WarningWithErrorMessage, JoinZigBeeNetworkResult.CouldNotConnect);
        }


        protected override ZigBeeNetworkJoinedEventArgs GetEventArgsInternal(ResultPair<JoinZigBeeNetworkResult> resultPair)
        {
            return new ZigBeeNetworkJoinedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

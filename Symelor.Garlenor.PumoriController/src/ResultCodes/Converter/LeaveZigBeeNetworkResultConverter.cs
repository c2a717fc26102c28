/*
 * Translates command results of leaving a ZigBee network into LeaveZigBeeNetworkResult values and
 * ZigBeeNetworkLeftEventArgs. The private constructor registers failure codes through the base
 * class's Add, and the overridden properties give the general error and success values.
 * GetEventArgsInternal wraps a finished result pair for the event.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LeaveZigBeeNetworkResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ZigBeeJoinResult"/></item>
    /// </list>
    /// </summary>
    internal class LeaveZigBeeNetworkResultConverter : ResultConverter<LeaveZigBeeNetworkResult, ZigBeeNetworkLeftEventArgs>
    {
        private static LeaveZigBeeNetworkResultConverter _Instance;

        protected override LeaveZigBeeNetworkResult SpecificGeneralErrorResult => LeaveZigBeeNetworkResult.GeneralError;

        protected override LeaveZigBeeNetworkResult SpecificSuccessfulResult => LeaveZigBeeNetworkResult.Successful;


        public static LeaveZigBeeNetworkResultConverter Instance
        {
            get
            {
                // Created on first access and reused after that, so the constructor runs once.
                if (_Instance == null)
                {
                    _Instance = new LeaveZigBeeNetworkResultConverter();
                }

                return _Instance;
            }
        }


        private LeaveZigBeeNetworkResultConverter()
        {
            // All three registered failures are non-fatal and map to GeneralError, the same value
            // as SpecificGeneralErrorResult, so none of them stands out in the specific result.
            Add(CommandResult.RemoteActuatorJoinUnknownError, ExecutionResult.NonFatalError, LeaveZigBeeNetworkResult.GeneralError);


            Add(CommandResult.RemoteActuatorCommunicationError, ExecutionResult.NonFatalError, LeaveZigBeeNetworkResult.GeneralError);
            Add(CommandResult.RemoteActuatorJoinCommandFailed, ExecutionResult.NonFatalError, LeaveZigBeeNetworkResult.GeneralError);
        }


        /// <summary>
        /// Copies both results of the pair into new event arguments.
        /// </summary>
        protected override ZigBeeNetworkLeftEventArgs GetEventArgsInternal(ResultPair<LeaveZigBeeNetworkResult> resultPair)
        {
            return new ZigBeeNetworkLeftEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}

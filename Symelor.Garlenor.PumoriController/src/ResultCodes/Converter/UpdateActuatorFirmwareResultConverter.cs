/*
 * Translates command results from an actuator firmware update into UpdateActuatorFirmwareResult
 * values and wraps them in ActuatorFirmwareUpdatedEventArgs. The converter is created once, when
 * Instance is first read. Its constructor maps six firmware-update codes, each with
 * ExecutionResult.Error. UnspecifiedError is the general-error value and ActuatorFirmwareUpdateOk
 * the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class UpdateActuatorFirmwareResultConverter : ResultConverter<UpdateActuatorFirmwareResult, ActuatorFirmwareUpdatedEventArgs>
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one converter.
        /// </summary>
        private static UpdateActuatorFirmwareResultConverter _Instance;


        protected override UpdateActuatorFirmwareResult SpecificGeneralErrorResult
        {
            get
            {
                return UpdateActuatorFirmwareResult.UnspecifiedError;
            }
        }
        protected override UpdateActuatorFirmwareResult SpecificSuccessfulResult
        {
            get
            {
                return UpdateActuatorFirmwareResult.ActuatorFirmwareUpdateOk;
            }
        }
        public static UpdateActuatorFirmwareResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new UpdateActuatorFirmwareResultConverter();
                }

                return _Instance;
            }
        }

        private UpdateActuatorFirmwareResultConverter()
        {
            // Each firmware-update code maps to a specific result of its own.
            Add(CommandResult.RemoteFirmwareUpdateActuatorNotIniReseted, ExecutionResult.Error, UpdateActuatorFirmwareResult.ActuatorNotIniReseted);
            Add(CommandResult.RemoteFirmwareUpdateBadVersion, ExecutionResult.Error, UpdateActuatorFirmwareResult.WrongFileVersion);
            Add(CommandResult.RemoteFirmwareUpdateBatteryLow, ExecutionResult.Error, UpdateActuatorFirmwareResult.ActuatorBatteryLow);
            Add(CommandResult.RemoteFirmwareUpdateCommunicationError, ExecutionResult.Error, UpdateActuatorFirmwareResult.CommunicationError);
            Add(CommandResult.RemoteFirmwareUpdateFileNotFound, ExecutionResult.Error, UpdateActuatorFirmwareResult.FileNotFound);
            // The unspecified firmware-update code maps to the same UnspecifiedError that
            // SpecificGeneralErrorResult returns.
            Add(CommandResult.RemoteFirmwareUpdateUnspecifiedError, ExecutionResult.Error, UpdateActuatorFirmwareResult.UnspecifiedError);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments and sets nothing
        /// else.
        /// </summary>
        protected override ActuatorFirmwareUpdatedEventArgs GetEventArgsInternal(ResultPair<UpdateActuatorFirmwareResult> resultPair)
        {
            ActuatorFirmwareUpdatedEventArgs e = new ActuatorFirmwareUpdatedEventArgs()
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}

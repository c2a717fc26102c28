/*
 * Translates command results from a file export into ExportFileResult values and wraps them in
 * FileExportedEventArgs. One instance is created on first access to Instance, and its private
 * constructor fills the table. Each Add call pairs a CommandResult with ExecutionResult.Error and
 * an ExportFileResult. The overridden properties return UnspecifiedError as the general-error
 * value and FileExported as the success value, and GetEventArgsInternal copies a resolved pair
 * into the event arguments.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class ExportFileResultConverter : ResultConverter<ExportFileResult, FileExportedEventArgs>
    {
        /// <summary>
        /// Set by the first Instance read and returned by every later one.
        /// </summary>
        private static ExportFileResultConverter _Instance;

        protected override ExportFileResult SpecificGeneralErrorResult
        {
            get
            {
                return ExportFileResult.UnspecifiedError;
            }
        }
        protected override ExportFileResult SpecificSuccessfulResult
        {
            get
            {
                return ExportFileResult.FileExported;
            }
        }
        public static ExportFileResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ExportFileResultConverter();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get a converter, and the table is built once.
        /// </summary>
        private ExportFileResultConverter()
        {
            Add(CommandResult.RemoteActuatorNotLoggedIn, ExecutionResult.Error, ExportFileResult.ActuatorNotLoggedIn);
            Add(CommandResult.RemoteActuatorCommunicationError, ExecutionResult.Error, ExportFileResult.ActuatorCommunicationError);
            // Three different actuator codes collapse onto ActuatorInfoDataInvalid, so a listener
            // cannot tell them apart.
            Add(CommandResult.RemoteActuatorDeviceIdOrSerialNumberMismatch, ExecutionResult.Error, ExportFileResult.ActuatorInfoDataInvalid);
            Add(CommandResult.RemoteActuatorNotCompatible, ExecutionResult.Error, ExportFileResult.ActuatorInfoDataInvalid);
            Add(CommandResult.RemoteActuatorInfoDataIncompatible, ExecutionResult.Error, ExportFileResult.ActuatorInfoDataInvalid);
            Add(CommandResult.RemoteActuatorFileCounterOutOfDate, ExecutionResult.Error, ExportFileResult.ActuatorFeedbackFileCounterError);
            Add(CommandResult.RemoteActuatorSpcInvalid, ExecutionResult.Error, ExportFileResult.ActuatorSpcInvalid);
            Add(CommandResult.RemoteActuatorWrongProgrammingMaster, ExecutionResult.Error, ExportFileResult.ActuatorWrongProgrammingMaster);
            Add(CommandResult.RemoteActuatorNotEnoughMemory, ExecutionResult.Error, ExportFileResult.ActuatorNotEnoughMemory);
            Add(CommandResult.RemoteActuatorWrongSystemLevel, ExecutionResult.Error, ExportFileResult.ActuatorWrongSystemLevel);
            Add(CommandResult.RemoteActuatorBluetoothLowEnergyNotLicenced, ExecutionResult.Error, ExportFileResult.BluetoothLowEnergyNotLicenced);
            
            // Unspecified
            Add(CommandResult.RemoteActuatorBusy, ExecutionResult.Error, ExportFileResult.UnspecifiedError);
            // Each of these codes maps to UnspecifiedError, and RemoteActuatorInfoDataInvalid
            // lands here rather than on ActuatorInfoDataInvalid.
            Add(CommandResult.RemoteActuatorFileIsReadOnly, ExecutionResult.Error, ExportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorUnspecifiedError, ExecutionResult.Error, ExportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorInfoDataInvalid, ExecutionResult.Error, ExportFileResult.UnspecifiedError);
            Add(CommandResult.RemoteActuatorFileInvalid, ExecutionResult.Error, ExportFileResult.UnspecifiedError);
        }

        /// <summary>
        /// Copies both results of the pair unchanged into new event arguments and sets nothing
        /// else.
        /// </summary>
        protected override FileExportedEventArgs GetEventArgsInternal(ResultPair<ExportFileResult> resultPair)
        {
            FileExportedEventArgs e = new FileExportedEventArgs()
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}

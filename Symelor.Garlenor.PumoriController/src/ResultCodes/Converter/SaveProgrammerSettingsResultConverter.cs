/*
 * Translates command results from saving programmer settings into SaveProgrammerSettingsResult
 * values and wraps them in ProgrammerSettingsSavedEventArgs. The converter is built once on the
 * first Instance read, and its constructor registers two parameter codes with
 * ExecutionResult.Error. UnspecifiedError is the general-error value and SaveProgrammerSettingsOk
 * the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class SaveProgrammerSettingsResultConverter : ResultConverter<SaveProgrammerSettingsResult, ProgrammerSettingsSavedEventArgs>
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one converter.
        /// </summary>
        private static SaveProgrammerSettingsResultConverter _Instance;


        protected override SaveProgrammerSettingsResult SpecificGeneralErrorResult
        {
            get
            {
                return SaveProgrammerSettingsResult.UnspecifiedError;
            }
        }
        protected override SaveProgrammerSettingsResult SpecificSuccessfulResult
        {
            get
            {
                return SaveProgrammerSettingsResult.SaveProgrammerSettingsOk;
            }
        }
        public static SaveProgrammerSettingsResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SaveProgrammerSettingsResultConverter();
                }

                return _Instance;
            }
        }

        private SaveProgrammerSettingsResultConverter()
        {
            // An invalid parameter id and an unspecified parameter error both map to
            // ProgrammerConfigurationError, so listeners see one result for either.
            Add(CommandResult.ParameterInvalidId, ExecutionResult.Error, SaveProgrammerSettingsResult.ProgrammerConfigurationError);
            Add(CommandResult.ParameterUnspecifiedError, ExecutionResult.Error, SaveProgrammerSettingsResult.ProgrammerConfigurationError);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments.
        /// </summary>
        protected override ProgrammerSettingsSavedEventArgs GetEventArgsInternal(ResultPair<SaveProgrammerSettingsResult> resultPair)
        {
            ProgrammerSettingsSavedEventArgs e = new ProgrammerSettingsSavedEventArgs()
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}

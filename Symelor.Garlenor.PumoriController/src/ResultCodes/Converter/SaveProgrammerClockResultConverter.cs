/*
 * Translates command results from saving the programmer clock into SaveProgrammerClockResult
 * values and wraps them in ProgrammerClockSavedEventArgs. The converter is built once on the first
 * Instance read and maps a single clock code. UnspecifiedError is the general-error value and
 * SaveProgrammerClockOk the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class SaveProgrammerClockResultConverter : ResultConverter<SaveProgrammerClockResult, ProgrammerClockSavedEventArgs>
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one converter.
        /// </summary>
        private static SaveProgrammerClockResultConverter _Instance;

        protected override SaveProgrammerClockResult SpecificGeneralErrorResult
        {
            get
            {
                return SaveProgrammerClockResult.UnspecifiedError;
            }
        }
        protected override SaveProgrammerClockResult SpecificSuccessfulResult
        {
            get
            {
                return SaveProgrammerClockResult.SaveProgrammerClockOk;
            }
        }
        public static SaveProgrammerClockResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SaveProgrammerClockResultConverter();
                }

                return _Instance;
            }
        }

        private SaveProgrammerClockResultConverter()
        {
            // The code maps to ClockError, which is distinct from the UnspecifiedError returned by
            // SpecificGeneralErrorResult.
            Add(CommandResult.ClockUnspecifiedError, ExecutionResult.Error, SaveProgrammerClockResult.ClockError);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments and sets nothing
        /// else.
        /// </summary>
        protected override ProgrammerClockSavedEventArgs GetEventArgsInternal(ResultPair<SaveProgrammerClockResult> resultPair)
        {
            ProgrammerClockSavedEventArgs e = new ProgrammerClockSavedEventArgs()
            {
                 GeneralResult = resultPair.GeneralResult,
                 SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}

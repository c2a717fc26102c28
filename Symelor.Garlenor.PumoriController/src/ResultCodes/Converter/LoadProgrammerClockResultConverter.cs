/*
 * Translates command results from loading the programmer clock into LoadProgrammerClockResult
 * values and wraps them in ProgrammerClockLoadedEventArgs. The private constructor runs once, when
 * Instance is first read, and maps two clock codes with ExecutionResult.Error. UnspecifiedError is
 * the general-error value and LoadProgrammerClockOk the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class LoadProgrammerClockResultConverter : ResultConverter<LoadProgrammerClockResult, ProgrammerClockLoadedEventArgs>
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one converter.
        /// </summary>
        private static LoadProgrammerClockResultConverter _Instance;

        protected override LoadProgrammerClockResult SpecificGeneralErrorResult
        {
            get
            {
                return LoadProgrammerClockResult.UnspecifiedError;
            }
        }
        protected override LoadProgrammerClockResult SpecificSuccessfulResult
        {
            get
            {
                return LoadProgrammerClockResult.LoadProgrammerClockOk;
            }
        }
        public static LoadProgrammerClockResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new LoadProgrammerClockResultConverter();
                }

                return _Instance;
            }
        }

        private LoadProgrammerClockResultConverter()
        {
            // ClockNotRunning keeps a result of its own, while ClockUnspecifiedError becomes
            // ClockError, not UnspecifiedError.
            Add(CommandResult.ClockNotRunning, ExecutionResult.Error, LoadProgrammerClockResult.ClockNotRunning);
            Add(CommandResult.ClockUnspecifiedError, ExecutionResult.Error, LoadProgrammerClockResult.ClockError);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments.
        /// </summary>
        protected override ProgrammerClockLoadedEventArgs GetEventArgsInternal(ResultPair<LoadProgrammerClockResult> resultPair)
        {
            ProgrammerClockLoadedEventArgs e = new ProgrammerClockLoadedEventArgs()
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}

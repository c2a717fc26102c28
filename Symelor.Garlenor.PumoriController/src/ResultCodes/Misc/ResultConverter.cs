/*
 * Base class for per-command converters that turn a CommandResult into a pair of a general
 * ExecutionResult and a command-specific result, and then into event arguments. Subclasses
 * register their codes with Add in their constructors and supply the success value, the
 * general-error value and the event-args factory. Convert and GetEventArgs apply one lookup order
 * to all of them.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Misc
{
    internal abstract class ResultConverter<TSpecificResult, TEventArgs> where TEventArgs : ExecutedEventArgs
    {
        protected ResultConverter()
        {
            Results = new Dictionary<CommandResult, ResultPair<TSpecificResult>>();
        }

        /// <summary>
        /// Static per closed generic type, so each subclass with its own type arguments gets its
        /// own table. The constructor replaces the table, so only the entries of the most recently
        /// created instance remain.
        /// </summary>
        private static Dictionary<CommandResult, ResultPair<TSpecificResult>> Results { get; set; }

        protected abstract TSpecificResult SpecificSuccessfulResult { get; }

        protected abstract TSpecificResult SpecificGeneralErrorResult { get; }

        protected void Add(CommandResult commandResult, ExecutionResult generalResult, TSpecificResult specificResult)
        {
            Results.Add(commandResult, new ResultPair<TSpecificResult>
                { GeneralResult = generalResult, SpecificResult = specificResult });
        }

        /// <summary>
        /// Lookup order is success first, then the shared general table, then this table, and
        /// finally OtherError. A code present in both tables takes the general result. A hit in
        /// this table returns the stored pair object itself, not a copy.
        /// </summary>
        public ResultPair<TSpecificResult> Convert(CommandResult commandResult)
        {
            if (commandResult == CommandResult.Successful)
            {
                return new ResultPair<TSpecificResult> { GeneralResult = ExecutionResult.Succeeded, SpecificResult = SpecificSuccessfulResult };
            }
            ExecutionResult? result = GeneralErrorResultConverter.Convert(commandResult);
            if (result != null)
            {
                return new ResultPair<TSpecificResult> { GeneralResult = result.Value, SpecificResult = SpecificGeneralErrorResult };
            }
            if (Results.ContainsKey(commandResult))
            {
                return Results[commandResult];
            }

            return new ResultPair<TSpecificResult> { GeneralResult = ExecutionResult.OtherError, SpecificResult = SpecificGeneralErrorResult };
        }

        protected abstract TEventArgs GetEventArgsInternal(ResultPair<TSpecificResult> resultPair);

        public TEventArgs GetEventArgs(CommandResult commandResult)
        {
            TEventArgs eventArgs = GetEventArgsInternal(Convert(commandResult));
            if (commandResult != CommandResult.Successful)
            {
                // A code with value 0x14000005 is printed as (0x14000005); the X8 format pads to
                // eight uppercase hex digits.
                eventArgs.Message = string.Format("Error: '{0}' (0x{1:X8})", commandResult, (uint)commandResult);
            }
            return eventArgs;
        }
    }
}

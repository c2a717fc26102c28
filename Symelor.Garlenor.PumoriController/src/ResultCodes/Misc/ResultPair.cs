/*
 * Carries a general ExecutionResult and a command-specific result that ResultConverter produces
 * together.
 */
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Misc
{
    internal class ResultPair<TSpecificResult>
    {
        internal ExecutionResult GeneralResult { get; set; }

        internal TSpecificResult SpecificResult { get; set; }
    }
}

/*
 * Severity levels in declared order 0 to 2. Comparing the numbers puts Error (1) below Warning
 * (2).
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Validation
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum ValidationSeverity
    {
        Info,
        Error,
        Warning
    }
}

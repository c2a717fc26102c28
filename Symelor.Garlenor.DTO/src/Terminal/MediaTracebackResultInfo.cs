using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Terminal
{
    /// <summary>
    /// Stored as a byte, with gaps in the numbering: NOk is 1, LengthExceeded is 3, and values 2, 5
    /// and 7 to 11 are unassigned.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum MediaTracebackResultInfo : byte
    {
        /// <summary>
        /// Entry OK of Media in Visitor
        /// </summary>
        Ok,
        /// <summary>
        /// Entry NOK of Media in Visitor
        /// </summary>
        NOk,
        /// <summary>
        /// If ADM_number is too big
        /// </summary>
        LengthExceeded = 3,
        /// <summary>
        /// Media is NOK with reader
        /// </summary>
        NotOkWithReader,
        /// <summary>
        /// Explicit 6; NotOkWithReader takes 4 implicitly from the member before it.
        /// </summary>
        MediaNotInField = 6,
        /// <summary>
        /// Application unknown
        /// </summary>
        ApplicationUnknown = 12
    }
}

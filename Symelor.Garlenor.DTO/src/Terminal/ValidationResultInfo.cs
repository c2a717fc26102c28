using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Terminal
{
    /// <summary>
    /// Stored as a byte with gaps in the numbering, so values 1 to 3 and 6 match no member.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum ValidationResultInfo : byte
    {
        /// <summary>
        /// Ok : Entry OK of Media in Visitor (sucessful deleting of media, if it exists in Visitor)
        /// </summary>
        Ok,
        /// <summary>
        /// Media is NOK with reader
        /// </summary>
        NotOkWithReader = 4,
        /// <summary>
        /// Media is NOK
        /// </summary>
        NotOk,
        /// <summary>
        /// Deleted without write of blacklist flag - only return if media belongs to an C0 system.
        /// </summary>
        DeletedWithoutWrite = 7,
        /// <summary>
        /// Deleting not successful.
        /// </summary>
        CouldNotDelete = 8,
        /// <summary>
        /// Wrong Admin-without Range
        /// </summary>
        WrongAdminRange = 9,
        /// <summary>
        /// Wrong Type
        /// </summary>
        WrongType = 10,
        /// <summary>
        /// Card Link unreadable
        /// </summary>
        CardLinkUnreadable = 11
    }
}

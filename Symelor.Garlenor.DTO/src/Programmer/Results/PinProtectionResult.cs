using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Outcomes of PIN entry or protection handling, valued 0 to 6, all marked PD1460Compatible.
    /// Several aliases follow.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1460Compatible]
    public enum PinProtectionResult
    {
        [PD1460Compatible]
        Successful,
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError,
        [PD1460Compatible]
        NonePin,
        [PD1460Compatible]
        PinAlreadyEntered,
        [PD1460Compatible]
        PinEnterWrong,
        [PD1460Compatible]
        MemoryCardNotAvailable,
        /// <summary>
        /// NoPinSet and PinProtectionUnlockedWithoutPin both equal 3, and PinProtectionNotActivated
        /// equals MemoryCardNotAvailable (6). A switch cannot tell these names apart, and case
        /// labels for two of them would not compile.
        /// </summary>
        PinEnterOk = Successful,
        Incorrect = PinEnterWrong,
        NoPinSet = NonePin,
        PinProtectionUnlockedWithoutPin = NonePin,
        PinEnterAlreadyEntered = PinAlreadyEntered,
        PinProtectionNotActivated = MemoryCardNotAvailable,
    }
}

/*
 * Result codes of creating a key plan, with distinct values 0x00 to 0x09. The PD attributes on the
 * type and on each member mark which programmer model can report a code.
 */
namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// KeyPlanNameAlreadyExists and KeyPlanListNotLoaded apply only to the 1460 model.
    /// </summary>
    [PD1364Compatible] [PD1460Compatible]
    public enum CreateKeyPlanResult
    {
        [PD1364Compatible] [PD1460Compatible] 
        Successful = 0x00,

        [PD1364Compatible] [PD1460Compatible]
        GeneralError = 0x01,

        [PD1364Compatible] [PD1460Compatible]
        UnspecifiedError = 0x02,

        [PD1364Compatible] [PD1460Compatible] 
        MemoryCardNotAvailable = 0x03,

        [PD1364Compatible] [PD1460Compatible] 
        MemoryCardNotFormatted = 0x04,

        /// <summary>
        /// Under these names, values 0x05 and 0x06 carry only the 1460 marker.
        /// </summary>
        [PD1460Compatible]
        KeyPlanNameAlreadyExists = 0x05,

        [PD1460Compatible]
        KeyPlanListNotLoaded = 0x06,
        /// <summary>
        /// From here on, names share values. Completed is 0x00, ExecutionFailed is 0x01 and
        /// ProgrammerNotAvailable is 0x03. Both InvalidMemoryCardInserted and InvalidMemory are
        /// 0x04.
        /// </summary>
        [PD1364Compatible] [PD1460Compatible]
        Completed = Successful,
        [PD1364Compatible] [PD1460Compatible]
        ExecutionFailed = GeneralError,
        [PD1364Compatible] [PD1460Compatible]
        ProgrammerNotAvailable = MemoryCardNotAvailable,
        [PD1364Compatible] [PD1460Compatible]
        InvalidMemoryCardInserted = MemoryCardNotFormatted,
        [PD1364Compatible] [PD1460Compatible]
        InvalidMemory = MemoryCardNotFormatted,
        [PD1364Compatible] [PD1460Compatible]
        KeyPlanExists = KeyPlanNameAlreadyExists,
        [PD1364Compatible] [PD1460Compatible]
        KeyPlanNotLoaded = KeyPlanListNotLoaded,
        /// <summary>
        /// Codes 0x07 to 0x09 come after the aliases and have no second name.
        /// </summary>
        [PD1364Compatible] [PD1460Compatible]
        KeyplanIsDefaultOrAlreadyCreated = 0x07,
        [PD1364Compatible] [PD1460Compatible]
        MemoryBusy = 0x08,
        [PD1364Compatible] [PD1460Compatible]
        MemoryRemovedDuringCreation = 0x09,
    }
}

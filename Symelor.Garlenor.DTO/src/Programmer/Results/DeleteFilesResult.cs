/*
 * Result codes of deleting files, each marked for both models. Values 0x00 to 0x05 are distinct,
 * and the remaining names alias them.
 */
namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// All values apply to both models.
    /// </summary>
    [PD1364Compatible] [PD1460Compatible]
    public enum DeleteFilesResult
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
        /// Completed is 0x00, ExecutionFailed is 0x01, ProgrammerNotAvailable is 0x03 and
        /// InvalidMemoryCardInserted is 0x04.
        /// </summary>
        [PD1364Compatible] [PD1460Compatible]
        Completed = Successful,
        [PD1364Compatible] [PD1460Compatible]
        ExecutionFailed = GeneralError,
        [PD1364Compatible] [PD1460Compatible]
        ProgrammerNotAvailable = MemoryCardNotAvailable,
        [PD1364Compatible] [PD1460Compatible]
        InvalidMemoryCardInserted = MemoryCardNotFormatted,
        /// <summary>
        /// Here 0x05 means the files were not found, but in DeleteAllKeyPlansResult the same number
        /// is MemoryRemoved. A number only has a meaning together with its enum type.
        /// </summary>
        [PD1364Compatible] [PD1460Compatible]
        FilesToDeleteNotFound = 0x05,
    }
}

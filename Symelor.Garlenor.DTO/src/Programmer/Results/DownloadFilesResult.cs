/*
 * Result codes of downloading files, 0x00 to 0x0A. Unlike the create and delete results, 0x03 is
 * ProgrammingMasterNotPresent here, and the memory card codes move up to 0x04 and 0x05.
 */
namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// ProgrammingMasterNotPresent is 1364 only, MemoryFull and FileHandlingError are 1460 only.
    /// </summary>
    [PD1364Compatible] [PD1460Compatible]
    public enum DownloadFilesResult
    {
        [PD1364Compatible] [PD1460Compatible]
        Successful = 0x00,

        [PD1364Compatible] [PD1460Compatible]
        GeneralError = 0x01,

        [PD1364Compatible] [PD1460Compatible]
        UnspecifiedError = 0x02,
        
        [PD1364Compatible]
        ProgrammingMasterNotPresent = 0x03,

        [PD1364Compatible] [PD1460Compatible]
        MemoryCardNotAvailable = 0x04,

        [PD1364Compatible] [PD1460Compatible]
        MemoryCardNotFormatted = 0x05,

        [PD1460Compatible]
        MemoryFull = 0x06,

        [PD1364Compatible] [PD1460Compatible]
        ValidationError = 0x07,

        [PD1460Compatible]
        FileHandlingError = 0x08,
        /// <summary>
        /// The aliases carry no model markers. ProgrammerNotAvailable is 0x03, as in the other
        /// result enums, but here that number means ProgrammingMasterNotPresent.
        /// </summary>
        Completed = Successful,
        ExecutionFailed = GeneralError,
        ProgrammerNotAvailable = ProgrammingMasterNotPresent,
        MemoryCardNotFound = MemoryCardNotAvailable,
        InvalidMemoryCardInserted = MemoryCardNotFormatted,
        MemoryFormatError = MemoryCardNotFormatted,
        MemoryMemoryFull = MemoryFull,
        MemoryValidationError = ValidationError,
        FileIsNotValid = ValidationError,
        FileTransferError = FileHandlingError,
        /// <summary>
        /// InvalidMemory has its own value 0x09 here, whereas CreateKeyPlanResult aliases it to
        /// 0x04. NoMpcFileFound, also named FilesToDownloadNotFound, is 0x0A.
        /// </summary>
        InvalidMemory = 0x09,
        NoMpcFileFound = 0x0A,
        FilesToDownloadNotFound = NoMpcFileFound
    }
}

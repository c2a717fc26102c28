using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Outcomes of uploading files to the programmer, valued 0 to 6. Compatibility attributes
    /// differ per value: UnspecifiedError is marked only PD1460, and ProgrammingMasterNotPresent
    /// only PD1364.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum UploadFilesResult
    {
        [PD1364Compatible]
        [PD1460Compatible]
        Successful,
        [PD1364Compatible]
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError,
        [PD1364Compatible]
        ProgrammingMasterNotPresent,
        [PD1364Compatible]
        [PD1460Compatible]
        MemoryCardNotAvailable,
        [PD1364Compatible]
        [PD1460Compatible]
        MemoryCardNotFormatted,
        /// <summary>
        /// Value 6, with no compatibility attribute.
        /// </summary>
        FilesToUploadNotFound,
        /// <summary>
        /// Aliases: Completed and FilesUploadOk are 0, ExecutionFailed is 1, ProgrammerNotAvailable
        /// is 3 and MemoryCardNotFound is 4.
        /// </summary>
        Completed = Successful,
        ExecutionFailed = GeneralError,
        FilesUploadOk = Successful,
        ProgrammerNotAvailable = ProgrammingMasterNotPresent,
        MemoryCardNotFound = MemoryCardNotAvailable,
        /// <summary>
        /// This InvalidMemoryCardInserted is 5, while the same name in FormatMemoryResult is 3, so
        /// casting between the two enums by number changes the meaning.
        /// </summary>
        InvalidMemoryCardInserted = MemoryCardNotFormatted
    }
}

/*
 * Byte result codes of the file system service. Codes 0x01 to 0x1B run without gaps, then come
 * three pairs at 0xA0, 0xC0 and 0xE0. CommandResult repeats every nonzero code under 0x14000000
 * with a FileSystem prefix, so MemoryFull 0x07 becomes 0x14000007.
 */
namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    internal enum FileSystemResult : byte
    {
        /// <summary>
        /// Has no FileSystem counterpart in CommandResult, whose success value is 0xE0000000.
        /// </summary>
        Successful = 0x00,
        ReservedError1 = 0x01,
        NotFormatted = 0x02,
        InvalidDirectory = 0x03,
        InvalidFileName = 0x04,
        FileOrDirectoryNotFound = 0x05,
        DuplicateName = 0x06,
        MemoryFull = 0x07,
        FileNotOpen = 0x08,
        EndOfFile = 0x09,
        ReservedError2 = 0x0A,
        NotUsable = 0x0B,
        FileAlreadyOpen = 0x0C,
        AccessDenied = 0x0d,
        DirectoryNotEmpty = 0x0E,
        InitFunction = 0x0F,
        CardRemoved = 0x10,
        InvalidDrive = 0x11,
        InvalidSector = 0x12,
        ErrorReadingFromVolume = 0x13,
        ErrorWritingToVolume = 0x14,
        InvalidMedia = 0x15,
        Busy = 0x16,
        WriteProtected = 0x17,
        InvalidFatType = 0x18,
        DriveTooSmall = 0x19,
        DriveTooLarge = 0x1A,
        SectorSizeNotSupported = 0x1B,
        PermissionDenied = 0xA0,
        CommandExecuting = 0xA1,
        FileAlreadyExists = 0xc0,
        NotEnoughMemory = 0xc1,
        FrameIndexNotValid = 0xE0,
        PreCommandNotExecuted = 0xE1,
    }
}

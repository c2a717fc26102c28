namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// The top byte names the service and the low byte carries that service's own result byte. For
    /// example, ClockResult.PermissionDenied (0xA0) becomes 0x270000A0. Values must stay unique
    /// across groups.
    /// </summary>
    public enum CommandResult : uint
    {
        /// <summary>
        /// Communication result codes.
        /// </summary>
        Successful = 0xE0000000,                        // 0x00, CommunicationResult
        Success = Successful,
        Ok_TransferFinished = Successful,
        UndefinedError = 0xE0000001,                    // 0x01,
        InvalidConfirmationStructure = 0xE0000002,      // 0x02,
        InvalidIndicationStructure = 0xE0000003,        // 0x03,
        StringNotZeroTerminated = 0xE0000004,           // 0x04,

        /// <summary>
        /// Task processing result codes.
        /// </summary>
        TaskDownloadValidationError = 0xFFFF0010,       // 0x010,
        TaskCreateKeyPlanNotLoaded = 0xFFFF0020,        // 0x020,
        TaskCreateKeyPlanExists = 0xFFFF0021,           // 0x021,
        TaskUpdateKeyPlanNotLoaded = 0xFFFF0030,        // 0x030,
        TaskUpdateKeyPlanNotExists = 0xFFFF0031,        // 0x031,
        /// <summary>
        /// Starts a 0x04x sub-range for programmer dump tasks.
        /// </summary>
        TaskDumpProgrammerCreatingZipFileError = 0xFFFF0040,
        Pd1460WriteFileError = TaskDumpProgrammerCreatingZipFileError,

        /// <summary>
        /// Communication result codes.
        /// </summary>
        CommunicationWrongCrc = 0xF0000001,             // 0x01, CommunicationResult.
        CommunicationRetriesExceeded = 0xF0000002,      // 0x02,
        CommunicationTimeoutExceeded = 0xF0000003,      // 0x03,
        CommunicationInvalidValues = 0xF0000004,        // 0x04,
        CommunicationNotConnected = 0xF0000005,         // 0x05,
        CommunicationCanceledByUser = 0xF0000006,       // 0x06,
        CommunicationConnectionLost = 0xF0000007,       // 0x07,

        /// <summary>
        /// File system result codes.
        /// </summary>
        FileSystemReservedError1 = 0x14000001,          // 0x01, FileSystemResult.ReservedError1
        FileSystemNotFormatted = 0x14000002,            // 0x02,
        FileSystemInvalidDirectory = 0x14000003,        // 0x03,
        FileSystemInvalidFileName = 0x14000004,         // 0x04,
        FileSystemFileOrDirectoryNotFound = 0x14000005, // 0x05,
        FileSystemDuplicateName = 0x14000006,           // 0x06,
        FileSystemMemoryFull = 0x14000007,              // 0x07,
        FileSystemFileNotOpen = 0x14000008,             // 0x08,
        FileSystemEndOfFile = 0x14000009,               // 0x09,
        FileSystemReservedError2 = 0x1400000A,          // 0x0A,
        FileSystemNotUsable = 0x1400000B,               // 0x0B,
        FileSystemFileAlreadyOpen = 0x1400000C,         // 0x0C,
        FileSystemAccessDenied = 0x1400000D,            // 0x0d,
        FileSystemDirectoryNotEmpty = 0x1400000E,       // 0x0E,
        FileSystemInitFunction = 0x1400000F,            // 0x0F,
        FileSystemCardRemoved = 0x14000010,             // 0x10,
        FileSystemInvalidDrive = 0x14000011,            // 0x11,
        FileSystemInvalidSector = 0x14000012,           // 0x12,
        FileSystemErrorReadingFromVolume = 0x14000013,  // 0x13,
        FileSystemErrorWritingToVolume = 0x14000014,    // 0x14,
        FileSystemInvalidMedia = 0x14000015,            // 0x15,
        FileSystemBusy = 0x14000016,                    // 0x16,
        FileSystemWriteProtected = 0x14000017,          // 0x17,
        FileSystemInvalidFatType = 0x14000018,          // 0x18,
        FileSystemDriveTooSmall = 0x14000019,           // 0x19,
        FileSystemDriveTooLarge = 0x1400001A,           // 0x1A,
        FileSystemSectorSizeNotSupported = 0x1400001B,  // 0x1B,
        /// <summary>
        /// From here the low bytes jump to 0xA0, 0xC0 and 0xE0, mirroring the gaps in
        /// FileSystemResult.
        /// </summary>
        FileSystemPermissionDenied = 0x140000A0,        // 0xA0,
        FileSystemCommandExecuting = 0x140000A1,        // 0xA1,
        FileSystemFileAlreadyExists = 0x140000c0,       // 0xC0,
        FileSystemNotEnoughMemory = 0x140000c1,         // 0xC1,
        /// <summary>
        /// The name here differs from the name used in the specification, but the low byte 0xE0 is
        /// the same.
        /// </summary>
        FileSystemFrameIndexNotValid = 0x140000E0,      // 0xE0, FileSystemNotValidFrameIndex according to specification
        FileSystemPreCommandNotExecuted = 0x140000E1,   // 0xE1,

        /// <summary>
        /// Parameter service result codes.
        /// </summary>
        ParameterUnspecifiedError = 0x19000001,     // ParameterResult.UnspecifiedError
        ParameterInvalidId = 0x19000002,            // ParameterResult.InvalidParameterId,
        ParameterPermissionDenied = 0x190000A0,     // ParameterResult.PermissionDenied

        /// <summary>
        /// Clock service result codes.
        /// </summary>
        ClockUnspecifiedError = 0x27000001,         // ClockResult.UnspecifiedError,
        ClockNotRunning = 0x27000002,               // ClockResult.ClockNotRunning,
        ClockPermissionDenied = 0x270000A0,         // ClockResult.PermissionDenied,

        /// <summary>
        /// Text resources service result codes.
        /// </summary>
        TextResourcesUnspecifiedError = 0x18000001, // TextResourcesResult.UnspecifiedError,
        TextResourcesIdTooLarge = 0x18000002,       // TextResourcesResult.IdTooLarge,
        TextResourcesTextTooLong = 0x18000004,      // TextResourcesResult.TextTooLong,

        /// <summary>
        /// Image resources service result codes.
        /// </summary>
        ImageResourcesIdTooLarge = 0x17000001,      // ImageResourcesResult.IdTooLarge,
        ImageResourcesUnspecifiedError = 0x17000003,// ImageResourcesResult.UnspecifiedError,

        /// <summary>
        /// Firmware service result codes.
        /// </summary>
        FirmwarePermissionDenied = 0x26000001,      // FirmwareResult.PermissionDenied,
        FirmwareProgrammerNotFound = 0x26000002,    // FirmwareResult.ProgrammerNotFound,
        FirmwareTimeOut = 0x26000003,               // FirmwareResult.TimeOut,
        FirmwareUserCancelled = 0x26000004,         // FirmwareResult.UserCancelled,
        FirmwarePeerAbort = 0x26000005,             // FirmwareResult.PeerAbort,
        FirmwareDriverError = 0x26000006,           // FirmwareResult.DriverError,
        FirmwareIncompatible = 0x26000007,          // FirmwareResult.IncompatibleFirmware,
        FirmwareFileNotAccessible = 0x26000008,     // FirmwareResult.FileOrFirmwareNotAccessible,

        /// <summary>
        /// File overview service result codes.
        /// </summary>
        FileOverviewUnspecifiedError = 0x15000001,          // FileOverviewResult.UnspecifiedError,
        RequestedFrameNotAvailable = 0x15000002,            // FileOverviewResult.RequestedFrameNotAvailable,
        FileOverviewPermissionDenied = 0x150000A0,          // FileOverviewResult.PermissionDenied

        /// <summary>
        /// The only member with prefix 0x25.
        /// </summary>
        UnspecifiedError = 0x25000001,

        /// <summary>
        /// Remote Actuator service result codes.
        /// </summary>
        RemoteActuatorBusy = 0x2B000001,                    // RemoteActuatorResult.Busy
        RemoteActuatorCommunicationError = 0x2B000002,      // RemoteActuatorResult.CommunicationError
        RemoteActuatorMaxNumberOfKeyPlansExceeded = 0x2B000003,// RemoteActuatorResult.MaxNumberOfKeyPlansExceeded
        RemoteActuatorInfoDataInvalid = 0x2B000004,         // RemoteActuatorResult.InfoDataInvalid
        RemoteActuatorUnspecifiedError = 0x2B000005,        // RemoteActuatorResult.UnspecifiedError
        RemoteActuatorFileInvalid = 0x2B000006,             // RemoteActuatorResult.FileInvalid
        RemoteActuatorMaxNumberOfActuatorFilesExceeded = 0x2B000007,// RemoteActuatorResult.MaxNumberOfActuatorFilesExceeded
        RemoteActuatorFileIsReadOnly = 0x2B000008,          // RemoteActuatorResult.FileIsReadOnly
        RemoteActuatorTraceBackNotAvailable = 0x2B000009,   // RemoteActuatorResult.NoTraceBackAvailable
        RemoteActuatorJoinCommissioningNotFinished = 0x2B000010,// RemoteActuatorResult.JoinCommissioningNotFinished
        RemoteActuatorJoinEmberNotConnected = 0x2B000011,   // RemoteActuatorResult.JoinEmberNotConnected
        RemoteActuatorJoinCommandFailed = 0x2B000012,       // RemoteActuatorResult.JoinCommandFailed
        RemoteActuatorJoinNoNetworkFound = 0x2B000013,      // RemoteActuatorResult.JoinNoNetworkFound
        RemoteActuatorJoinCommissioningFailed = 0x2B000014, // RemoteActuatorResult.JoinCommissioningFailed
        /// <summary>
        /// Low bytes 0x0A to 0x0F continue the decimal 10 to 15 range of RemoteActuatorResult.
        /// </summary>
        RemoteActuatorInfoDataIncompatible = 0x2B00000A,    // RemoteActuatorResult.InfoDataIncompatible
        RemoteActuatorSpcInvalid = 0x2B00000B,              // RemoteActuatorResult.SpcInvalid
        RemoteActuatorFileCounterOutOfDate = 0x2B00000C,    // RemoteActuatorResult.FileCounterOutOfDate
        RemoteActuatorDeviceIdOrSerialNumberMismatch = 0x2B00000D,  // RemoteActuatorResult.DeviceIdOrSerialNumberMismatch
        RemoteActuatorWrongSystemLevel = 0x2B00000E,        // RemoteActuatorResult.WrongSystemLevel
        RemoteActuatorNotEnoughMemory = 0x2B00000F,         // RemoteActuatorResult.NotEnoughMemory
        /// <summary>
        /// Low byte 0x20 matches BluetoothLowEnergyNotLicenced, defined there as 16 + 16.
        /// </summary>
        RemoteActuatorBluetoothLowEnergyNotLicenced = 0x2B000020, // RemoteActuatorResult.BluetoothLowEnergyNotLicenced
        /// <summary>
        /// Low bytes 0xA0 and 0xA1 have no member in RemoteActuatorResult.
        /// </summary>
        RemoteActuatorNotCompatible = 0x2B0000A0,           // 0xA0
        RemoteActuatorNotLoggedIn = 0x2B0000A1,             // 0xA1
        RemoteActuatorWrongProgrammingMaster = 0x2B0000F0,  // 0xF0: RemoteActuatorResult.WrongProgrammingMaster
        RemoteActuatorJoinUnknownError = 0x2B0000FF,        // 0xFF: RemoteActuatorResult.JoinUnknownError
        
        /// <summary>
        /// Security service result codes
        /// </summary>
        SecurityUnspecifiedError = 0x28000001,              // SecurityResult.UnspecifiedError,
        SecurityNonePin = 0x28000002,                       // SecurityResult.NonePin,
        SecurityPinAlreadyEntered = 0x28000003,             // SecurityResult.PinAlreadyEntered,
        SecurityMemoryCardNotAvailable = 0x28000004,        // SecurityResult.MemoryCardNotAvailable,
        SecurityPinEnterWrong = 0x28000005,                 // SecurityResult.PinEnterWrong,
        
        /// <summary>
        /// Tunneling service result codes.
        /// </summary>
        TunnelingUnspecifiedError = 0x06000001, // TunnelingResult.UnspecifiedError
        
        /// <summary>
        /// Actuator access result codes.
        /// </summary>
        ActuatorAccessInvalidCommand     = 0xD0000001,  // 0x01, ActuatorAccessResult.InvalidCommand
        ActuatorAccessInvalidParameter   = 0xD0000002,  // 0x02, ActuatorAccessResult.InvalidParameter
        ActuatorAccessAccessDenied       = 0xD0000003,  // 0x03, ActuatorAccessResult.AccessDenied
        ActuatorAccessLowBattery         = 0xD0000013,  // 0x13, ActuatorAccessResult.LowBattery
        ActuatorAccessInvalidValues      = 0xD00000ff,  // 0xff, ActuatorAccessResult.InvalidValues

        /// <summary>
        /// RemoteFirmwareUpdate result codes.
        /// </summary>
        RemoteFirmwareUpdateFileNotFound = 0x10000001,      // 0x01, RemoteFirmwareUpdateResult.FileNotFound
        RemoteFirmwareUpdateActuatorNotIniReseted = 0x10000002, // 0x02, RemoteFirmwareUpdateResult.ActuatorNotIniReseted
        RemoteFirmwareUpdateBatteryLow = 0x10000003,        // 0x03, RemoteFirmwareUpdateResult.BatteryLow
        RemoteFirmwareUpdateBadVersion = 0x10000004,        // 0x04, RemoteFirmwareUpdateResult.BadVersion
        RemoteFirmwareUpdateCommunicationError = 0x10000005, // 0x05, RemoteFirmwareUpdateResult.CommunicationError
        RemoteFirmwareUpdateUnspecifiedError = 0x10000006   // 0x06, RemoteFirmwareUpdateResult.UnspecifiedError
    }
}

/*
 * Byte result codes of the remote actuator service. Except for NotJoinedNetworkNotFound,
 * CommandResult lists every nonzero name here under 0x2B000000 with the same low byte. Members are
 * not declared in numeric order, because 10 to 15 follow the 0x10 block.
 */
namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for remote actuator service.
    /// </summary>
    internal enum RemoteActuatorResult : byte
    {
        Successful = 0,
        Busy = 1,
        CommunicationError = 2,
        MaxNumberOfKeyPlansExceeded = 3,
        InfoDataInvalid = 4,
        UnspecifiedError = 5,
        FileInvalid = 6,
        MaxNumberOfActuatorFilesExceeded = 7,
        FileIsReadOnly = 8,
        TraceBackNotAvailable = 9,
        JoinCommissioningNotFinished = 0x10,     // 0x10 = 16, JoinCommissioningNotFinished
        JoinEmberNotConnected = 0x11,            // 0x11 = 17, JoinEmberNotConnected
        JoinCommandFailed = 0x12,                // 0x12 = 18, JoinCommandFailed
        JoinNoNetworkFound = 0x13,               // 0x13 = 19, JoinNoNetworkFound
        JoinCommissioningFailed = 0x14,          // 0x14 = 20, JoinCommissioningFailed

        InfoDataIncompatible = 10,
        SpcInvalid = 11,
        FileCounterOutOfDate = 12,
        DeviceIdOrSerialNumberMismatch = 13,
        WrongSystemLevel = 14,
        NotEnoughMemory = 15,
        /// <summary>
        /// Shares 0x10 with JoinCommissioningNotFinished, so a received 0x10 matches both names,
        /// and ToString may return either one.
        /// </summary>
        NotJoinedNetworkNotFound = 0x10,
        BluetoothLowEnergyNotLicenced = 16 + 16,
        WrongProgrammingMaster = 240,
        JoinUnknownError = 255

    }
}

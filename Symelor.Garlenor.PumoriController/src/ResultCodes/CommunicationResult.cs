/*
 * Byte results of frame communication; CommandResult repeats codes 1 to 7 under 0xF0000000, and
 * UserCanceled shares 6 with CanceledByUser.
 */
namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    internal enum CommunicationResult : byte
    {
        Successful = 0,
        WrongCrc = 1,
        RetriesExceeded = 2,
        TimeoutExceeded = 3,
        InvalidValues = 4,
        NotConnected = 5,
        CanceledByUser = 6,
        UserCanceled = CanceledByUser,
        ConnectionLost = 7
    }
}

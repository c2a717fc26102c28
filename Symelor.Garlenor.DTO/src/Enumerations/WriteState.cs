/*
 * Byte write results in which six names share 0, from Ok to NoSegmentWrite, so test success with
 * == Ok. Every other value, from 0x01 to 0x84, reports a distinct outcome.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum WriteState : byte
    {
        Ok = 0x00,
        WrongAddressRange = 0x01,
        CommunicationLost = 0x40,
        UnknownSegmentType = 0x50,
        AccessDenied = 0x60,
        WrongSegmentType = 0x68,
        OK = Ok,
        Success = Ok,
        Successfully = Ok,
        OkWriteSuccessful = Ok,
        NoSegmentWrite = Ok,
        SegmentMismatch = 0x80,
        NotEnoughSpace = 0x81,
        ValidationOdd = 0x82,
        ValidationPresent = 0x83,
        ValidationRequired = 0x84
    }
}

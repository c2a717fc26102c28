/*
 * PIN entry states 0 to 5, with PinUndefined set apart at 0xFF.
 */
namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    public enum PinState
    {
        NonePin = 0x00,
        PinRequired = 0x01,
        PinEnterOk = 0x02,
        PinEnterWrong = 0x03,
        PinAlreadyEntered = 0x04,
        PinEnterCanceled = 0x05,
        PinUndefined = 0xFF
    }
}

/*
 * Update outcomes valued 0 to 5. Ok is 0 and is also the default value.
 */
namespace Symelor.Garlenor.DTO.Terminal
{
    public enum UpdateResultInfo
    {
        Ok,
        NotOk,
        Timeout,
        Overflow,
        NotWritableReader,
        MediaLost
    }
}

/*
 * Byte codes 0 to 3 that select uid, cid or both for whitelist checks, with no Flags attribute.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum WhitelistMode : byte
    {
        [PD1460Compatible] UidPlain = 0,
        [PD1460Compatible] UidSecure = 1,
        [PD1460Compatible] Cid = 2,
        [PD1460Compatible] UidAndCid = 3,
    }
}

/*
 * NoKey and NoCheck reuse the values 0 and 1 of SiteKey and KCA.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    public enum KeyAssignment : byte
    {
        SiteKey = 0,
        KCA = 1,
        NoKey = 0,
        NoCheck = 1,
    }
}

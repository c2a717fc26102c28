/*
 * Purpose of a key: read-only (0), maintenance or fabrication.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum KeyPurpose
    {
        ReadOnly,
        Maintenance,
        Fabrication
    }
}

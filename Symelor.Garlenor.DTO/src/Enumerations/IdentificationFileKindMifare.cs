/*
 * Mifare file kinds whose codes equal the high nibble of the similarly named
 * IdentificationFileKind members.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum IdentificationFileKindMifare : byte
    {
        None = 0x00,
        Identification = 0x03,
        UniversalIdentification = 0x05,
        Taifun = 0x06,
        FormattedId = 0x07
    }
}

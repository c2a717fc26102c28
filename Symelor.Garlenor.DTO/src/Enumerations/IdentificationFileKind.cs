/*
 * Byte codes for identification file kinds, each kind sitting in the high nibble from 0x10 to
 * 0x70, with None as 0.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum IdentificationFileKind : byte
    {
        None = 0x00,
        SymelorGroupHeader = 0x10,
        SymelorAdvantId = 0X20,
        Identification = 0x30,
        LegicAccessSegment = 0x40,
        UniversalIdentificationSegment = 0x50,
        Taifun = 0x60,
        FormattedId = 0x70
    }
}

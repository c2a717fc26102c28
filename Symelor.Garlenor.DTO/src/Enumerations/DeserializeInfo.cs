/*
 * Deserialization outcomes in which Ok and Successfully alias OK (0), and NotSupportedVersion
 * takes 6, one past DateTimeOutOfRange.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum DeserializeInfo
    {
        OK,
        InvalidDataStructureType,
        InvalidDataStructure,
        UnknownEnumValue,
        WrongCrc,
        DateTimeOutOfRange,
        Ok = OK,
        Successfully = OK,
        NotSupportedVersion = DateTimeOutOfRange + 1
    }
}

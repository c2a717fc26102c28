/*
 * Mifare communication modes Plain 0, Macing 1 and FullyEnciphered 2; in EncryptionType,
 * FullyEnciphered is 3.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum MifareCommunicationEncryption
    {
        Plain,
        Macing,
        FullyEnciphered
    }
}

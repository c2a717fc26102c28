/*
 * DESFire communication modes in which value 2 has no name, so full encipherment is 3 under three
 * names.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    public enum EncryptionType
    {
        Plain,
        Macing,
        Full3Des = 3,
        FullyEnciphered = Full3Des,
        PlainAndMac = Macing,
        Enciphered = Full3Des,
    }
}

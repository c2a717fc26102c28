/*
 * Selects key A (0) or key B (1) of a Mifare Classic sector.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    public enum ClassicKey
    {
        A,
        B
    }
}

/*
 * Byte tags for biometric data layouts, using codes 2, 3, 4 and 99.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics
{
    public enum BiometricStructureType : byte
    {
        Test2 = 0x02,
        Biover = 3,
        Sagem = 4,
        Test99 = 99
    }
}

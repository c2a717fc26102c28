/*
 * Byte manufacturer codes for OSS data, numbered from 0 (None) to 9.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    public enum ManufacturerCode : byte
    {
        None = 0,
        AssaAbloy = 1,
        Dorma = 2,
        Nedap = 3,
        DatasecElectronic = 4,
        ACSltd = 5,
        SymelorAG = 6,
        PrimionTechnology = 7,
        DeisterElectonic = 8,
        UhlmannZacher = 9
    }
}

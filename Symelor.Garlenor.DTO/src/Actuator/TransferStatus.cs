/*
 * Byte transfer states 0, 1, 2 and 0x10. The three Elo names are aliases of New, Exported and
 * Imported, and New alone lacks the compatibility markers.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum TransferStatus : byte
    {
        New              = 0,
        [PD1460Compatible]
        [PD1364Compatible] Exported         = 1,
        [PD1460Compatible]
        [PD1364Compatible] ExportFailed     = 2,
        [PD1460Compatible]
        [PD1364Compatible] Imported         = 0x10,
        [PD1364Compatible] EloTransferStatusNew = New,
        [PD1364Compatible] EloTransferStatusOk = Exported,
        [PD1364Compatible] EloTransferStatusUploadOk = Imported
    };
}

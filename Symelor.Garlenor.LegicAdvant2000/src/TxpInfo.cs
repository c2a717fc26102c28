/*
 * Transponder info implementing ITxpInfo: the RF standard, the type, a page size byte, a UID size
 * and the UID.
 */
namespace Symelor.Garlenor.LegicAdvant2000
{
    public class TxpInfo : ITxpInfo
    {
        public Enums.TxpRfStandard TxpRfStandard { get; set; }

        public DTO.Enumerations.TxpType TxpType { get; set; }

        public byte TxpPageSize { get; set; }

        /// <summary>
        /// Stored separately and not checked against the UID's actual length.
        /// </summary>
        public int UidSize { get; set; }

        public DTO.UID UID { get; set; }
    }
}

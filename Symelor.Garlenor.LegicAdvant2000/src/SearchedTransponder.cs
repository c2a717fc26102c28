/*
 * A transponder found by a search: the RF standard it answered on and its UID.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class SearchedTransponder
    {
        public TxpRfStandard TxpRfStandard { get; set; }

        public UID UID { get; set; }
    }
}

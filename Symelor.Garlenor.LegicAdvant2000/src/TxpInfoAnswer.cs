/*
 * Pairs the state of a transponder info request with the info object. T must be a reference type,
 * so the info can be null.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class TxpInfoAnswer<T> where T : class
    {
        public GetTxpInfoState GetTxpInfoState { get; set; }

        public T TxpInfo { get; set; }
    }
}

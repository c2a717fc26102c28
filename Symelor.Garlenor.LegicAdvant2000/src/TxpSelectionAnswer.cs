/*
 * Result of selecting a transponder: the selection state, the file system version and an event
 * state.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class TxpSelectionAnswer
    {
        public TxpState TxpState { get; set; }

        public FileSystemVersion FileSystemVersion { get; set; }

        public Enums.EventState EventState { get; set; }
    }
}

/*
 * A batch process bound to a settable device connection.
 */
using Symelor.Shared.Communication.Connection;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public interface ITask : IBatchProcess
    {
        IDeviceConnection DeviceConnection { get; set; }
    }
}

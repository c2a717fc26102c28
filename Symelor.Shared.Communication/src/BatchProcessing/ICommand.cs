/*
 * A disposable batch process that carries the device connection it runs on.
 */
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Common;
using System;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public interface ICommand : IBatchProcess, IDisposable
    {
        IDeviceConnection DeviceConnection { get; set; }
    }
}

/*
 * Handler called with the current USB device list after a change.
 */
namespace Symelor.Garlenor.SmartCom
{
    using Symelor.Garlenor.SmartCom.Drivers;
    using System.Collections.Generic;
    
    public delegate void UsbDevicesChangedDelegate(List<UsbDeviceInfo> devices);
}

using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers.Usb.Ftdi;

namespace Symelor.Pd.Usb
{
    /// <summary>
    /// Low level USB driver of the PD1364: one FTDI D2XX handle, reached through the thread safe
    /// wrappers of FtdiDriverExtension. There is one instance (GetInstance); HldUsb opens, reads and
    /// writes through it.
    /// </summary>
    internal class LldUsb : FtdiPort
    {
        private const uint _BaudRate = 125000;
        private const int _InBufferSize = 65536;

        private static readonly LldUsb _Instance = new LldUsb();

        private UIntPtr _Handle = UIntPtr.Zero;

        /// <summary>
        /// Bytes waiting in the receive queue, as read by Get_USB_Device_Queue_Status.
        /// </summary>
        public uint FT_RxQ_Bytes;

        /// <summary>
        /// The bytes of the last Read_Data_Bytes, from index 0.
        /// </summary>
        public byte[] FT_In_Buffer = new byte[_InBufferSize];

        private LldUsb()
        {
        }

        public static LldUsb GetInstance()
        {
            return _Instance;
        }

        /// <summary>
        /// Reads the driver's device list. Empty when the driver is missing or fails.
        /// </summary>
        private static FT_DEVICE_LIST_INFO_NODE[] GetDeviceNodes()
        {
            uint count = 0;
            if (FtdiDriverExtension.FtCreateDeviceInfoList(ref count) != FT_STATUS.FT_OK || count == 0)
            {
                return new FT_DEVICE_LIST_INFO_NODE[0];
            }
            FT_DEVICE_LIST_INFO_NODES list = new FT_DEVICE_LIST_INFO_NODES { Nodes = new FT_DEVICE_LIST_INFO_NODE[MaxDeviceCount] };
            count = Math.Min(count, (uint)MaxDeviceCount);
            if (FtdiDriverExtension.FtGetDeviceInfoList(ref list, ref count) != FT_STATUS.FT_OK)
            {
                return new FT_DEVICE_LIST_INFO_NODE[0];
            }
            FT_DEVICE_LIST_INFO_NODE[] nodes = new FT_DEVICE_LIST_INFO_NODE[Math.Min(count, (uint)MaxDeviceCount)];
            Array.Copy(list.Nodes, nodes, nodes.Length);
            return nodes;
        }

        private static unsafe string ToText(byte* text, int size)
        {
            int length = 0;
            while (length < size && text[length] != 0)
            {
                length++;
            }
            return Encoding.ASCII.GetString(text, length);
        }

        /// <summary>
        /// All FTDI devices on the bus; a device another program has open is not accessible.
        /// </summary>
        public static List<UsbDeviceInfo> GetFTDevices()
        {
            List<UsbDeviceInfo> devices = new List<UsbDeviceInfo>();
            foreach (FT_DEVICE_LIST_INFO_NODE node in GetDeviceNodes())
            {
                FT_DEVICE_LIST_INFO_NODE n = node;
                string serial;
                string description;
                unsafe
                {
                    serial = ToText(n.SerialNumber, 16);
                    description = ToText(n.Description, 64);
                }
                UsbDeviceInfo info = new UsbDeviceInfo(n.ID, description, serial);
                info.LocationId = n.LocId;
                info.AccessibleInternal = (n.Flags & 1) == 0;
                devices.Add(info);
            }
            return devices;
        }

        public static int GetFTDeviceCount()
        {
            uint count = 0;
            if (FtdiDriverExtension.FtCreateDeviceInfoList(ref count) != FT_STATUS.FT_OK)
            {
                return 0;
            }
            return (int)count;
        }

        /// <summary>
        /// Opens the device with the given location id and serial number. Returns 0 (FT_OK) or the
        /// D2XX status of the failure.
        /// </summary>
        public int Open_USB_Device(uint locationId, string serial)
        {
            FT_DEVICE_LIST_INFO_NODE[] nodes = GetDeviceNodes();
            for (int i = 0; i < nodes.Length; i++)
            {
                FT_DEVICE_LIST_INFO_NODE n = nodes[i];
                string nodeSerial;
                unsafe
                {
                    nodeSerial = ToText(n.SerialNumber, 16);
                }
                if (n.LocId == locationId && nodeSerial == serial)
                {
                    UIntPtr handle = UIntPtr.Zero;
                    FT_STATUS status = FtdiDriverExtension.FtOpen(i, ref handle);
                    if (status == FT_STATUS.FT_OK)
                    {
                        _Handle = handle;
                    }
                    else if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_Open failed. Error: " + status);
                    }
                    return (int)status;
                }
            }
            return (int)FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public void Reset_USB_Device()
        {
            if (_Handle != UIntPtr.Zero)
            {
                FtdiDriverExtension.FtResetDevice(_Handle);
            }
        }

        /// <summary>
        /// 125000 baud, 8 data bits, one stop bit, no parity.
        /// </summary>
        public void SetSettings()
        {
            FtdiDriverExtension.SetSettings(_Handle, new FtdiSettings
            {
                Baudrate = _BaudRate,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None
            });
        }

        public void Close_USB_Device()
        {
            UIntPtr handle = _Handle;
            if (handle != UIntPtr.Zero)
            {
                // cleared first, so an open that follows the close at once keeps its new handle
                _Handle = UIntPtr.Zero;
                FtdiDriverExtension.FtClose(handle);
            }
        }

        public void Purge_USB_Device_In()
        {
            FtdiDriverExtension.FtPurge(_Handle, PURGE_RX);
        }

        public void Purge_USB_Device_Out()
        {
            FtdiDriverExtension.FtPurge(_Handle, PURGE_TX);
        }

        public unsafe void Write_Frame(byte[] data)
        {
            uint written = 0;
            FT_STATUS status;
            fixed (byte* buffer = data)
            {
                status = FtdiDriverExtension.FtWrite(_Handle, buffer, (uint)data.Length, ref written);
            }
            if ((status != FT_STATUS.FT_OK || written != data.Length) && Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_Write wrote " + written + " of " + data.Length + " bytes. Status: " + status);
            }
        }

        public void Write_Data_String(string text)
        {
            Write_Frame(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// Sets FT_RxQ_Bytes; 0 when the driver reports an error.
        /// </summary>
        public void Get_USB_Device_Queue_Status()
        {
            uint available = 0;
            if (FtdiDriverExtension.FtGetQueueStatus(_Handle, ref available) != FT_STATUS.FT_OK)
            {
                available = 0;
            }
            FT_RxQ_Bytes = available;
        }

        /// <summary>
        /// Reads up to count bytes into FT_In_Buffer and returns how many were read.
        /// </summary>
        public unsafe int Read_Data_Bytes(uint count)
        {
            uint read = 0;
            count = Math.Min(count, (uint)FT_In_Buffer.Length);
            FT_STATUS status;
            fixed (byte* buffer = FT_In_Buffer)
            {
                status = FtdiDriverExtension.FtRead(_Handle, buffer, count, ref read);
            }
            return status == FT_STATUS.FT_OK ? (int)read : 0;
        }
    }
}

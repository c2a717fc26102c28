/*
 * Wraps the native D2XX library so that FTDI USB chips with a given vendor and product id can be
 * listed and opened by serial number or location id. An open instance can then be configured for a
 * serial format, read from and written to, made to re-enumerate, or have its EEPROM identity
 * rewritten. Use follows the order Open, then SetSettings, then ReadData and WriteData, then
 * Close. The static availability check gates listing, opening and version queries, and every
 * native call from any instance is serialized on the one static lock. Driver failures are logged
 * and reported as false, null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.Usb.Ftdi
{
    /// <summary>
    /// One D2XX handle over FTDI's FTD2XX.dll (plain P/Invoke). Every driver call runs under
    /// LockObject, so only one call is active at a time across all handles. When the library
    /// cannot be loaded, IsLowLevelDriverAvailable is false, no device is listed and no port
    /// opens.
    /// </summary>
    public class FtdiPort
    {
        #region D2XX definitions

        /// <summary>
        /// Members have no explicit values, so each takes its position, from 0 for FT_OK to 18 for
        /// FT_OTHER_ERROR. Native return codes are read through these positions, so reordering or
        /// inserting a member would misread every status.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_NOT_SUPPORTED,
            FT_OTHER_ERROR
        }

        /// <summary>
        /// One entry of the D2XX device info list. ID holds the vendor id in the high and the
        /// product id in the low word; the strings are zero terminated.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct FT_DEVICE_LIST_INFO_NODE
        {
            public UInt32 Flags;
            public UInt32 Type;
            public UInt32 ID;
            public UInt32 LocId;
            /// <summary>
            /// Fixed buffers keep the bytes inside the struct so its size matches the native node.
            /// They can only be read through a pointer in unsafe code, which is what ToText does.
            /// </summary>
            public fixed byte SerialNumber[16];
            public fixed byte Description[64];
            /// <summary>
            /// UIntPtr follows the pointer width, so the node size fits both 32-bit and 64-bit
            /// processes.
            /// </summary>
            public UIntPtr ftHandle;
        }

        /// <summary>
        /// Room for the whole list that FT_GetDeviceInfoList writes, up to MaxDeviceCount nodes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FT_DEVICE_LIST_INFO_NODES
        {
            /// <summary>
            /// The marshaller copies exactly SizeConst nodes in both directions, so GetFtdiDevices
            /// creates Nodes with MaxDeviceCount elements before the call.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxDeviceCount)]
            public FT_DEVICE_LIST_INFO_NODE[] Nodes;
        }

        /// <summary>
        /// FT_PROGRAM_DATA in its version 0 (FT232B) form.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FT_PROGRAM_DATA
        {
            public UInt32 Signature1;
            public UInt32 Signature2;
            public UInt32 Version;
            public UInt16 VendorId;
            public UInt16 ProductId;
            /// <summary>
            /// The four string fields point to memory that the caller owns. FT_EE_Read writes the
            /// strings into it and FT_EE_Program reads them back, so the buffers must stay
            /// allocated across both calls.
            /// </summary>
            public IntPtr Manufacturer;
            public IntPtr ManufacturerId;
            public IntPtr Description;
            public IntPtr SerialNumber;
            public UInt16 MaxPower;
            public UInt16 PnP;
            public UInt16 SelfPowered;
            public UInt16 RemoteWakeup;
            public byte Rev4;
            public byte IsoIn;
            public byte IsoOut;
            public byte PullDownEnable;
            public byte SerNumEnable;
            public byte USBVersionEnable;
            public UInt16 USBVersion;
        }

        /// <summary>
        /// This bounds both the marshalled array and the device count GetFtdiDevices accepts. With
        /// more devices attached, it lists none rather than a partial set.
        /// </summary>
        public const int MaxDeviceCount = 32;

        /// <summary>
        /// These are bit flags for FT_Purge: PURGE_RX | PURGE_TX gives 3, which clears both the
        /// receive and the transmit buffer.
        /// </summary>
        protected const uint PURGE_RX = 1;
        protected const uint PURGE_TX = 2;

        /// <summary>
        /// FT_OpenEx flags that tell the driver how to read its first argument.
        /// </summary>
        private const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
        private const uint FT_OPEN_BY_LOCATION = 4;

        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_GetLibraryVersion(ref uint lpdwVersion);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_CreateDeviceInfoList(ref uint numberOfDevices);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_GetDeviceInfoList(ref FT_DEVICE_LIST_INFO_NODES deviceList, ref uint numberOfDevices);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_Open(int uiPort, ref UIntPtr ftHandle);
        /// <summary>
        /// Two FT_OpenEx overloads reach the same export. This one marshals a serial number as an
        /// ANSI string, and the IntPtr one passes a location id as a plain number.
        /// </summary>
        [DllImport("FTD2XX.dll", CharSet = CharSet.Ansi)]
        protected static extern FT_STATUS FT_OpenEx(string pvArg1, uint dwFlags, ref UIntPtr ftHandle);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_OpenEx(IntPtr pvArg1, uint dwFlags, ref UIntPtr ftHandle);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_Close(UIntPtr ftHandle);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_ResetDevice(UIntPtr ftHandle);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_CyclePort(UIntPtr ftHandle);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_SetBaudRate(UIntPtr ftHandle, uint dwBaudRate);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_SetDataCharacteristics(UIntPtr ftHandle, byte uWordLength, byte uStopBits, byte uParity);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_SetTimeouts(UIntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_Purge(UIntPtr ftHandle, uint dwMask);
        [DllImport("FTD2XX.dll")]
        protected static extern FT_STATUS FT_GetQueueStatus(UIntPtr ftHandle, ref uint lpdwAmountInRxQueue);
        /// <summary>
        /// These take raw pointers, so callers pin their managed arrays with fixed for the length
        /// of the call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        protected static extern unsafe FT_STATUS FT_Read(UIntPtr ftHandle, void* lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        protected static extern unsafe FT_STATUS FT_Write(UIntPtr ftHandle, void* lpBuffer, uint dwBytesToWrite, ref uint lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_EE_Read(UIntPtr ftHandle, ref FT_PROGRAM_DATA pData);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_EE_Program(UIntPtr ftHandle, ref FT_PROGRAM_DATA pData);

        #endregion

        #region Fields

        /// <summary>
        /// The lock is static, so a call on one port waits for a call on any other port, not only
        /// on its own handle.
        /// </summary>
        protected static readonly object LockObject = new object();

        /// <summary>
        /// The first read of IsLowLevelDriverAvailable runs LoadLowLevelDriver, and the result is
        /// kept for the life of the process. Lazy&lt;T&gt;'s default thread-safe mode lets only one
        /// thread run it.
        /// </summary>
        private static readonly Lazy<bool> _isLowLevelDriverAvailable = new Lazy<bool>(LoadLowLevelDriver);

        /// <summary>
        /// Zero while closed; only a successful Open sets it, and Close clears it.
        /// </summary>
        private UIntPtr _handle;

        #endregion

        #region Properties

        /// <summary>
        /// True once FTD2XX.dll could be loaded and answered FT_GetLibraryVersion. Checked once.
        /// </summary>
        public static bool IsLowLevelDriverAvailable => _isLowLevelDriverAvailable.Value;

        public bool IsOpen { get; private set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// The D2XX version 0x00MMmmbb reads as MM.mm.bb in hex digits. Null without the library.
        /// </summary>
        public static Version GetLibraryVersion()
        {
            if (!IsLowLevelDriverAvailable)
            {
                return null;
            }
            uint version = 0;
            lock (LockObject)
            {
                if (FT_GetLibraryVersion(ref version) != FT_STATUS.FT_OK)
                {
                    return null;
                }
            }
            // The X format prints each byte as hex digits. For example, 0x00021204 splits into 02,
            // 12 and 04, giving "2.12.4" and Version(2, 12, 4); 0x12 becomes 12, not 18.
            return new Version($"{(version >> 16) & 0xFF:X}.{(version >> 8) & 0xFF:X}.{version & 0xFF:X}");
        }

        /// <summary>
        /// Lists the D2XX devices with the given vendor and product id, each with its own driver
        /// for the settings given. The list is empty when the library is missing or fails.
        /// </summary>
        public static List<FtdiDevice> GetFtdiDevices(UInt16 vendorId, UInt16 productId, FtdiSettings settings)
        {
            var result = new List<FtdiDevice>();
            if (!IsLowLevelDriverAvailable)
            {
                return result;
            }

            // This packs the ids the same way as node.ID, so one comparison checks both. For
            // example, vendorId 0x1234 and productId 0x5678 give 0x12345678.
            var id = ((uint)vendorId << 16) | productId;
            lock (LockObject)
            {
                uint count = 0;
                // This builds the driver's internal device list and returns its size. It has to
                // come before FT_GetDeviceInfoList, which copies that list out.
                var status = FT_CreateDeviceInfoList(ref count);
                if (status != FT_STATUS.FT_OK || count == 0)
                {
                    return result;
                }
                if (count > MaxDeviceCount)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, $"{count} FTDI devices found, only {MaxDeviceCount} can be listed.");
                    return result;
                }

                var list = new FT_DEVICE_LIST_INFO_NODES { Nodes = new FT_DEVICE_LIST_INFO_NODE[MaxDeviceCount] };
                // count is passed by reference and the driver may rewrite it. For that reason the
                // loop below checks both count and the array size.
                status = FT_GetDeviceInfoList(ref list, ref count);
                if (status != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_GetDeviceInfoList method failed. Error: " + status);
                    return result;
                }

                // The second condition keeps the index inside Nodes whatever count the driver
                // returned.
                for (var i = 0; i < count && i < MaxDeviceCount; i++)
                {
                    var node = list.Nodes[i];
                    if (node.ID != id)
                    {
                        continue;
                    }
                    string serialNumber;
                    string description;
                    unsafe
                    {
                        // Each text ends at its first zero byte or at the buffer size. For
                        // example, "AB12" followed by a zero gives "AB12", while a 16-byte serial
                        // number with no zero gives all 16 characters.
                        serialNumber = ToText(node.SerialNumber, 16);
                        description = ToText(node.Description, 64);
                    }
                    // Each matching device gets its own FtdiDriver, built from both the serial
                    // number and the location id with the shared settings.
                    result.Add(new FtdiDevice(new FtdiDriver(serialNumber, node.LocId, settings))
                    {
                        SerialNumber = serialNumber,
                        LocationId = node.LocId,
                        VendorId = vendorId,
                        ProductId = productId,
                        Description = description
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// text must point to at least size readable bytes; the loop never reads past them.
        /// </summary>
        private static unsafe string ToText(byte* text, int size)
        {
            var length = 0;
            while (length < size && text[length] != 0)
            {
                length++;
            }
            return Encoding.ASCII.GetString(text, length);
        }

        private static bool LoadLowLevelDriver()
        {
            // Calling any export forces the library to load, so a load failure shows up here
            // instead of in later calls. Only the three load errors are caught:
            // DllNotFoundException when the library is absent, EntryPointNotFoundException when
            // the export is missing, and BadImageFormatException when the library's bitness
            // differs from the process. Any other exception leaves through Lazy.
            try
            {
                uint version = 0;
                return FT_GetLibraryVersion(ref version) == FT_STATUS.FT_OK;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is BadImageFormatException)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FTD2XX.dll is not available: " + ex.Message);
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens by serial number, or by location id when the serial number is empty.
        /// </summary>
        public bool Open(string serialNumber, UInt32 locationId)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return false;
            }
            lock (LockObject)
            {
                var handle = UIntPtr.Zero;
                // A null or empty serial number selects opening by location id.
                var status = string.IsNullOrEmpty(serialNumber)
                                 ? FT_OpenEx(new IntPtr(locationId), FT_OPEN_BY_LOCATION, ref handle)
                                 : FT_OpenEx(serialNumber, FT_OPEN_BY_SERIAL_NUMBER, ref handle);
                if (status != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_OpenEx method failed. Error: " + status);
                    return false;
                }
                // The handle and IsOpen change only on success, so a failed Open leaves the
                // instance as it was.
                _handle = handle;
                IsOpen = true;
                return true;
            }
        }

        public void Close()
        {
            lock (LockObject)
            {
                if (IsOpen)
                {
                    // FT_Close's status is not checked; the instance counts as closed either way.
                    FT_Close(_handle);
                    _handle = UIntPtr.Zero;
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Applies baud rate, data format and timeouts, then purges both buffers so that nothing
        /// received or queued under the old settings is kept.
        /// </summary>
        public bool SetSettings(FtdiSettings settings)
        {
            lock (LockObject)
            {
                if (!IsOpen)
                {
                    return false;
                }
                // Each step runs only if the one before succeeded, so status ends up as the code
                // of the first failure. That code is the one logged.
                var status = FT_SetBaudRate(_handle, settings.Baudrate);
                if (status == FT_STATUS.FT_OK)
                {
                    status = FT_SetDataCharacteristics(_handle, (byte)settings.DataBits, GetStopBitsValue(settings.StopBits), GetParityValue(settings.Parity));
                }
                if (status == FT_STATUS.FT_OK)
                {
                    status = FT_SetTimeouts(_handle, settings.ReadTimeOut, settings.WriteTimeOut);
                }
                if (status == FT_STATUS.FT_OK)
                {
                    // Purging comes last, after the new format and timeouts are in place.
                    status = FT_Purge(_handle, PURGE_RX | PURGE_TX);
                }
                if (status != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "Setting the FTDI port failed. Error: " + status);
                    return false;
                }
                return true;
            }
        }

        public unsafe void WriteData(byte[] data)
        {
            lock (LockObject)
            {
                uint written = 0;
                FT_STATUS status;
                // fixed pins the array so the garbage collector cannot move it while the driver
                // reads from it.
                fixed (byte* buffer = data)
                {
                    status = FT_Write(_handle, buffer, (uint)data.Length, ref written);
                }
                // A failing status and a partial write are both only logged; the method neither
                // returns a result nor throws.
                if ((status != FT_STATUS.FT_OK) || (written != data.Length))
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, $"FT_Write wrote {written} of {data.Length} bytes. Status: {status}");
                }
            }
        }

        /// <summary>
        /// Reads what is waiting in the receive queue: an empty array when nothing is, and null
        /// when the driver reports an error (the device is gone).
        /// </summary>
        public unsafe byte[] ReadData()
        {
            lock (LockObject)
            {
                uint available = 0;
                // Asking for the queue size first means FT_Read requests only the bytes already
                // waiting.
                var status = FT_GetQueueStatus(_handle, ref available);
                if (status != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_GetQueueStatus method failed. Error: " + status);
                    return null;
                }
                if (available == 0)
                {
                    // An empty array means the device is present but nothing arrived, while null
                    // is kept for driver errors. Callers can tell the two apart.
                    return new byte[0];
                }

                var data = new byte[available];
                uint read = 0;
                fixed (byte* buffer = data)
                {
                    status = FT_Read(_handle, buffer, available, ref read);
                }
                if (status != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "FT_Read method failed. Error: " + status);
                    return null;
                }
                // The driver may return fewer bytes than the queue reported. For example, with
                // available 10 and read 7, the array is cut to 7 bytes, so no zero padding reaches
                // the caller.
                if (read < available)
                {
                    Array.Resize(ref data, (int)read);
                }
                return data;
            }
        }

        /// <summary>
        /// Makes the device re-enumerate; the handle has to be closed and opened again after it.
        /// </summary>
        public bool CyclePort()
        {
            lock (LockObject)
            {
                // The && short-circuits, so a closed port returns false without calling the
                // driver.
                return IsOpen && FT_CyclePort(_handle) == FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Writes vendor id, product id, description and serial number into the open chip's
        /// EEPROM and keeps its other EEPROM values.
        /// </summary>
        public bool ProgrammFtdiChip(UInt16 vendorId, UInt16 productId, string description, byte[] serialNumber)
        {
            // The four 64-byte unmanaged buffers are allocated before the lock and freed in
            // finally. That happens on every path, including the early false return and the caught
            // exception.
            var buffers = new[] { Marshal.AllocHGlobal(64), Marshal.AllocHGlobal(64), Marshal.AllocHGlobal(64), Marshal.AllocHGlobal(64) };
            try
            {
                lock (LockObject)
                {
                    if (!IsOpen)
                    {
                        return false;
                    }
                    // The buffer pointers must be set before FT_EE_Read, which writes the chip's
                    // current strings into them. Version 0 matches the version 0 layout declared
                    // for FT_PROGRAM_DATA.
                    var data = new FT_PROGRAM_DATA
                    {
                        Signature1 = 0x00000000,
                        Signature2 = 0xFFFFFFFF,
                        Version = 0,
                        Manufacturer = buffers[0],
                        ManufacturerId = buffers[1],
                        Description = buffers[2],
                        SerialNumber = buffers[3]
                    };
                    // Reading first fills every field, so whatever is not overwritten below goes
                    // back to the chip unchanged in FT_EE_Program.
                    var status = FT_EE_Read(_handle, ref data);
                    if (status == FT_STATUS.FT_OK)
                    {
                        data.VendorId = vendorId;
                        data.ProductId = productId;
                        // A null description or serial number is written as an empty,
                        // zero-terminated string.
                        CopyText(Encoding.ASCII.GetBytes(description ?? string.Empty), data.Description);
                        CopyText(serialNumber ?? new byte[0], data.SerialNumber);
                        status = FT_EE_Program(_handle, ref data);
                    }
                    if (status != FT_STATUS.FT_OK)
                    {
                        if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "Programming the FTDI chip failed. Error: " + status);
                        return false;
                    }
                    return true;
                }
            }
            catch (EntryPointNotFoundException ex)
            {
                // This happens when the loaded library lacks the EEPROM exports. It is logged and
                // reported as false.
                if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), ex);
                return false;
            }
            finally
            {
                foreach (var buffer in buffers)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }

        private static void CopyText(byte[] text, IntPtr destination)
        {
            // At most 63 bytes are copied, leaving room for the terminator in the 64-byte buffer.
            // A 70-byte text copies 63 bytes with a zero at offset 63; a 5-byte text gets its zero
            // at offset 5.
            var length = Math.Min(text.Length, 63);
            Marshal.Copy(text, 0, destination, length);
            Marshal.WriteByte(destination, length, 0);
        }

        /// <summary>
        /// D2XX stop-bit codes. StopBits.None has none and throws.
        /// </summary>
        private static byte GetStopBitsValue(StopBits stopBits)
        {
            // Maps each StopBits member to the byte that FT_SetDataCharacteristics takes.
            switch (stopBits)
            {
                case StopBits.One:
                    return 0;
                case StopBits.OnePointFive:
                    return 1;
                case StopBits.Two:
                    return 2;
                default:
                    // This reaches SetSettings' caller as an exception. The lock statement there
                    // still releases LockObject.
                    throw new ArgumentOutOfRangeException(nameof(stopBits));
            }
        }

        /// <summary>
        /// D2XX parity codes.
        /// </summary>
        private static byte GetParityValue(Parity parity)
        {
            // Maps each Parity member to the byte that FT_SetDataCharacteristics takes.
            switch (parity)
            {
                case Parity.None:
                    return 0;
                case Parity.Odd:
                    return 1;
                case Parity.Even:
                    return 2;
                case Parity.Mark:
                    return 3;
                case Parity.Space:
                    return 4;
                default:
                    // Only values outside the five Parity members reach this.
                    throw new ArgumentOutOfRangeException(nameof(parity));
            }
        }

        #endregion
    }
}

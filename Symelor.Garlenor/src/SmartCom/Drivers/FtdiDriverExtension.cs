/*
 * Wraps FTD2XX calls in static methods that first check IsLowLevelDriverAvailable and then hold
 * the shared LockObject for the call, so no two calls through these wrappers run at the same time.
 * When the driver is unavailable, each wrapper returns FT_OTHER_ERROR without calling native code,
 * and SetSettings returns false. Some entry points are imported here; the others, such as FT_Read,
 * FT_Write and FT_Open, are called on the FtdiPort base. SetSettings applies baud rate, framing
 * and a buffer purge as one locked sequence, mapping the .NET StopBits and Parity enums to driver
 * byte codes.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using Symelor.Pd.Usb;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers.Usb.Ftdi;
using LLD = Symelor.Pd.Usb.LldUsb;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// Derives from FtdiPort to reuse its imports, LockObject and IsLowLevelDriverAvailable; every
    /// member is static, so callers need no instance.
    /// </summary>
    internal class FtdiDriverExtension : FtdiPort
    {
        /// <summary>
        /// These imports are private and are reached only through the locked wrappers below; the
        /// two FT_ListDevices forms differ only in whether the first argument is a pointer or a
        /// plain number.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern unsafe FtdiPort.FT_STATUS FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern unsafe FT_STATUS FT_ListDevices(uint pvArg1, void* pvArg2, uint dwFlags);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetUSBParameters(UIntPtr ftHandle, uint dwInTransferSize, uint dwOutTransferSize);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetTimeouts(UIntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern unsafe FT_STATUS FT_SetEventNotification(UIntPtr ftHandle, uint dwEventMask, void* pvArg);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(UIntPtr ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);

        // Wrappers, which handles access to driver thread safe ---------------------

        public static LLD.FT_STATUS FtGetStatus(UIntPtr ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus)
        {
            // Checked before taking the lock, so a missing driver costs no lock wait and the
            // native function is never entered; the caller gets FT_OTHER_ERROR as an ordinary
            // status.
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            // Every wrapper locks the same object, so a status poll here cannot overlap FtRead,
            // FtWrite or any other wrapper running on another thread.
            lock (LockObject)
            {
                return FT_GetStatus(ftHandle, ref lpdwAmountInRxQueue, ref lpdwAmountInTxQueue, ref lpdwEventStatus);
            }
        }

        /// <summary>
        /// Unsafe because the event argument is a raw pointer that is handed to the driver
        /// unchanged.
        /// </summary>
        public static unsafe LLD.FT_STATUS FtSetEventNotification(UIntPtr ftHandle, uint dwEventMask, void* pvArg)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_SetEventNotification(ftHandle, dwEventMask, pvArg);
            }
        }

        /// <summary>
        /// Timeouts go to the driver as given; no validation or clamping happens here.
        /// </summary>
        public static LLD.FT_STATUS FtSetTimeouts(UIntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_SetTimeouts(ftHandle, dwReadTimeout, dwWriteTimeout);
            }
        }

        /// <summary>
        /// Transfer sizes are passed through unchanged, and the call shares the lock with reads and
        /// writes on other threads.
        /// </summary>
        public static LLD.FT_STATUS FtSetUSBParameters(UIntPtr ftHandle, uint dwInTransferSize, uint dwOutTransferSize)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_SetUSBParameters(ftHandle, dwInTransferSize, dwOutTransferSize);
            }
        }

        /// <summary>
        /// Adds only the availability check and the lock around the base FT_CyclePort.
        /// </summary>
        public static LLD.FT_STATUS FtCyclePort(UIntPtr ftHandle)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_CyclePort(ftHandle);
            }
        }

        /// <summary>
        /// Same checks and locking as the FtListDevices overload below, for the pointer form of
        /// the first argument.
        /// </summary>
        public static unsafe LLD.FT_STATUS FtListDevices(void* pvArg1, void* pvArg2, uint dwFlags)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_ListDevices(pvArg1, pvArg2, dwFlags);
            }
        }

        /// <summary>
        /// Passes the first argument by value as a uint instead of as a pointer; dwFlags tells the
        /// driver how to read both arguments.
        /// </summary>
        public static unsafe LLD.FT_STATUS FtListDevices(uint pvArg1, void* pvArg2, uint dwFlags)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_ListDevices(pvArg1, pvArg2, dwFlags);
            }
        }

        /// <summary>
        /// dwMask selects which buffers to clear; SetSettings passes PURGE_RX | PURGE_TX to clear
        /// both.
        /// </summary>
        public static LLD.FT_STATUS FtPurge(UIntPtr ftHandle, uint dwMask)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_Purge(ftHandle, dwMask);
            }
        }

        /// <summary>
        /// Reports only the receive-queue byte count; FtGetStatus also returns the transmit count
        /// and the event status.
        /// </summary>
        public static LLD.FT_STATUS FtGetQueueStatus(UIntPtr ftHandle, ref uint lpdwAmountInRxQueue)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }
            lock (LockObject)
            {
                return FT_GetQueueStatus(ftHandle, ref lpdwAmountInRxQueue);
            }
        }

        /// <summary>
        /// The caller owns lpBuffer, which must hold at least dwBytesToRead bytes; the number
        /// actually read comes back in lpdwBytesReturned.
        /// </summary>
        public static unsafe LLD.FT_STATUS FtRead(UIntPtr ftHandle, void* lpBuffer, uint dwBytesToRead,
                                                  ref uint lpdwBytesReturned)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_Read(ftHandle, lpBuffer, dwBytesToRead, ref lpdwBytesReturned);
            }
        }

        /// <summary>
        /// Here dwBytesToRead is the number of bytes to send from lpBuffer; the number actually
        /// written comes back in lpdwBytesWritten.
        /// </summary>
        public static unsafe LLD.FT_STATUS FtWrite(UIntPtr ftHandle, void* lpBuffer, uint dwBytesToRead,
                                                   ref uint lpdwBytesWritten)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_Write(ftHandle, lpBuffer, dwBytesToRead, ref lpdwBytesWritten);
            }
        }

        /// <summary>
        /// Sets numberOfDevices to the count that FtGetDeviceInfoList then works with; each of the
        /// two calls takes the lock on its own, and nothing holds the lock across the pair.
        /// </summary>
        public static LLD.FT_STATUS FtCreateDeviceInfoList(ref uint numberOfDevices)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_CreateDeviceInfoList(ref numberOfDevices);
            }
        }


        public static LLD.FT_STATUS FtGetDeviceInfoList(ref FT_DEVICE_LIST_INFO_NODES deviceList,
                                                        ref uint numberOfDevices)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_GetDeviceInfoList(ref deviceList, ref numberOfDevices);
            }
        }


        /// <summary>
        /// On success the handle is written to ftHandle; it is the value the other wrappers and
        /// SetSettings take, and FtClose releases it.
        /// </summary>
        public static LLD.FT_STATUS FtOpen(int uiPort, ref UIntPtr ftHandle)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_Open(uiPort, ref ftHandle);
            }
        }


        public static LLD.FT_STATUS FtClose(UIntPtr ftHandle)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_Close(ftHandle);
            }
        }


        public static LLD.FT_STATUS FtResetDevice(UIntPtr ftHandle)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_ResetDevice(ftHandle);
            }
        }

        /// <summary>
        /// Takes raw driver codes; SetSettings builds these codes from .NET enums through
        /// GetStopBitsValue and GetParityValue.
        /// </summary>
        public static LLD.FT_STATUS FtSetDataCharacteristics(UIntPtr ftHandle,
                                                             Byte uWordLength, Byte uStopBits, Byte uParity)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)
            {
                return FT_SetDataCharacteristics(ftHandle, uWordLength, uStopBits, uParity);
            }
        }

        /// <summary>
        /// The rate goes through as a plain number, for example 115200, with no range check here.
        /// </summary>
        public static LLD.FT_STATUS FtSetBaudRate(UIntPtr ftHandle, uint dwBaudRate)
        {
            if (!IsLowLevelDriverAvailable)
            {
                return LLD.FT_STATUS.FT_OTHER_ERROR;
            }

            lock (LockObject)

            {
                return FT_SetBaudRate(ftHandle, dwBaudRate);
            }
        }

        #region "Methods: Own code removed from Symelor Ftdi implementation from driver 2.2.18.3"

        /// <summary>
        /// High level driver implementation functions
        /// </summary>
        /// <param name="ftHandle">Handle of the opened port</param>
        /// <param name="settings">Baud rate, data bits, stop bits and parity to apply</param>
        /// <returns>TRUE if successful or FALSE on error</returns>
        public static bool SetSettings(UIntPtr ftHandle, FtdiSettings settings)
        {
            // Returns false here without logging, so a false result does not show which step, if
            // any, failed.
            if (!IsLowLevelDriverAvailable)
            {
                return false;
            }

            // Open operations are not thread safe, lock before call
            lock (LockObject)
            {
                // Steps run in the order baud rate, data characteristics, purge; the first non-OK
                // status logs a warning when the logger is on and returns false, which leaves the
                // earlier steps applied and the later ones undone.
                FT_STATUS ftResult = FT_SetBaudRate(ftHandle, settings.Baudrate);
                if (ftResult != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning,
                                   "FT_SetBaudRate method failed. Error: " + ftResult);
                    }
                    return false;
                }

                // DataBits is cast straight to a byte, so 8 becomes 8; the two helpers can throw
                // ArgumentOutOfRangeException, in which case the lock is still released and the
                // purge is skipped.
                ftResult = FT_SetDataCharacteristics(ftHandle, (byte) settings.DataBits,
                                                     GetStopBitsValue(settings.StopBits),
                                                     GetParityValue(settings.Parity));
                if (ftResult != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning,
                                   "FT_SetDataCharacteristics method failed. Error: " + ftResult);
                    }
                    return false;
                }

                // Purging both directions last discards bytes that were received or queued under
                // the previous settings.
                ftResult = FT_Purge(ftHandle, PURGE_RX | PURGE_TX);
                if (ftResult != FT_STATUS.FT_OK)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning,
                                   "FT_Purge method failed. Error: " + ftResult);
                    }
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Maps StopBits to the stop-bit code for FT_SetDataCharacteristics: One is 0, OnePointFive
        /// is 1 and Two is 2.
        /// </summary>
        private static Byte GetStopBitsValue(StopBits stopBits)
        {
            switch (stopBits)
            {
                case StopBits.One:
                    return 0;
                case StopBits.OnePointFive:
                    return 1;
                case StopBits.Two:
                    return 2;
                default:
                    // StopBits.None and undefined values have no code and throw here.
                    throw new ArgumentOutOfRangeException("stopBits");
            }
        }

        /// <summary>
        /// Maps Parity to the driver code: None is 0, Odd 1, Even 2, Mark 3 and Space 4; the cases
        /// are not listed in numeric order, so check each value when editing.
        /// </summary>
        private static Byte GetParityValue(Parity parity)
        {
            switch (parity)
            {
                case Parity.Even:
                    return 2;
                case Parity.Mark:
                    return 3;
                case Parity.None:
                    return 0;
                case Parity.Odd:
                    return 1;
                case Parity.Space:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("parity");
            }
        }

        #endregion
    }
}

/*
 * Drives a firmware update of a USB device through static state shared by all callers. An s19
 * image is chosen (unzipped to a temp folder when given as a .zip), and the device is moved from
 * its serial standard mode into a WinUSB bootloader. Update then runs the erase, blank-check,
 * program and verify steps and sends the device back to standard mode, reporting progress through
 * FirmwareUpdating. A background poll thread, restarted by StartCheckUsb and stopped through the
 * volatile _Stop flag, keeps UsbAlive current and raises UsbConnectionChanged outside an update.
 * Serial replies arrive on a driver event that stores the bytes and signals _WaitEvent, which each
 * sending method blocks on; the expected call order is PrepareForUpdate, then Update, or Resume
 * when no update follows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Security.AccessControl;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Serial;
using Symelor.Shared.Drivers.Virtual;
using Symelor.Shared.Drivers.PortMonitoring.VirtualComPort;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using TordeZa;
// ReSharper disable StringLiteralTypo

// ReSharper disable RedundantStringFormatCall

namespace Symelor.Est.Plugin.Bweb9108Update
{
    #region Classes

    public class Bweb9108UpdateHelper
    {
        #region fields

        /// <summary>
        /// Held by Update for its whole run, so two updates started from different threads run one
        /// after the other.
        /// </summary>
        private static object _LockObject = new object();
        /// <summary>
        /// Serial device set by OpenSerialPort; it stays null when no matching port was found,
        /// which the senders check before use.
        /// </summary>
        private static IDevice _Device;

        /// <summary>
        /// Starts unsignalled; OnSerialDriverDataReceived sets it and each WaitOne in a sender
        /// consumes that one signal, so each reply releases exactly one waiter.
        /// </summary>
        private static AutoResetEvent _WaitEvent = new AutoResetEvent(false);
        /// <summary>
        /// Last reply from the serial driver, replaced on every DataReceived event and read right
        /// after _WaitEvent releases the sender.
        /// </summary>
        private static List<byte> _RecievedData;

        /// <summary>
        /// Volatile because the poll thread reads it in a tight loop while other threads write it;
        /// true ends CheckUSB's loop.
        /// </summary>
        private static volatile bool _Stop = false;
        /// <summary>
        /// Backing value of UsbAlive; PrepareForUpdate and SwitchToStandardMode write it directly
        /// to reset it without raising UsbConnectionChanged.
        /// </summary>
        private static bool _UsbAlive = false;
        /// <summary>
        /// Guards the stop, join and restart of _PollThread, so at most one poll thread is started
        /// at a time.
        /// </summary>
        private static readonly object _PollLock = new object();
        private static Thread _PollThread;

        /// <summary>
        /// Path of the s19 image handed to the programming library; it changes only through the
        /// FilePath setter.
        /// </summary>
        private static string _S19FilePath;
        /// <summary>
        /// True while Update runs; it keeps connection changes caused by the update itself from
        /// being reported through UsbConnectionChanged.
        /// </summary>
        private static bool _IsUpdating = false;
        /// <summary>
        /// Set by PrepareForUpdate and cleared when Update ends; UsbConnectionChanged is raised
        /// only between those two points.
        /// </summary>
        private static bool _NotifyFromNow = false;

        #endregion

        #region Properties

        /// <summary>
        /// Sets or Gets the s19 Filepath
        /// </summary>
        public static string FilePath
        {
            set
            {
                // A missing file throws before any state changes, so a failed call keeps the
                // previous path.
                if (File.Exists(value) == false)
                {
                    throw new FileNotFoundException("The requested file could not be found.", value);
                }
                // Extension checks ignore case; a file with any other extension is accepted
                // without error and leaves _S19FilePath as it was.
                if (value.ToLower().EndsWith(".zip"))
                {
                    using (var zipArchive = new ZipArchive(File.OpenRead(value)))
                    {
                        // Every non-empty .s19 entry is extracted and each one overwrites
                        // _S19FilePath, so with several matches the last in archive order wins; an
                        // archive with none keeps the previous path.
                        foreach (var entry in zipArchive.Entries)
                        {
                            if (entry.Name.EndsWith(".s19", StringComparison.InvariantCultureIgnoreCase) &&
                                entry.Length > 0)
                            {
                                // Extraction target is a fixed Temp subfolder under the roaming
                                // application-data folder; CreateDirectory does nothing if it
                                // already exists.
                                string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                                  "\\Symelor\\Temp\\";
                                // Only the entry's file name is used, so folders inside the
                                // archive are flattened and an existing file of the same name is
                                // replaced by File.Create.
                                string fileName = Path.GetFileName(entry.Name);

                                if (tempPath.Length > 0)
                                {
                                    Directory.CreateDirectory(tempPath);
                                }

                                string tempFilePath = tempPath + fileName;
                                // Unzip the s19 file
                                using (FileStream filestream = File.Create(tempFilePath))
                                {
                                    // The buffer is sized to the uncompressed entry length, but
                                    // the loop still copies until Read returns 0 because a stream
                                    // may return fewer bytes per call than requested.
                                    byte[] binaryData =
                                        new Byte[entry.Length];
                                    using (Stream unzippedEntryStream = entry.Open())
                                    {
                                        while (true)
                                        {
                                            int count = unzippedEntryStream.Read(binaryData, 0, binaryData.Length);
                                            if (count > 0)
                                            {
                                                filestream.Write(binaryData, 0, count);
                                                continue;
                                            }
                                            break;
                                        }
                                    }
                                }

                                // Check the extracted file
                                if (File.Exists(tempFilePath))
                                {
                                    _S19FilePath = tempFilePath;
                                }
                                else
                                {
                                    throw new FileNotFoundException("Could not Unzip the file.", value);
                                }
                            }
                        }
                    }
                }
                else if (value.ToLower().EndsWith(".s19"))
                {
                    _S19FilePath = value;
                }
            }
            get { return _S19FilePath; }
        }

        private static bool UsbAlive
        {
            get
            {
                return _UsbAlive;
            }

            set
            {
                // Acts only on a real change, so repeated identical poll results raise no event.
                if (value != _UsbAlive)
                {
                    _UsbAlive = value;
                    if (value)
                    {
                        // Only a false-to-true change sets _Stop and ends the current poll loop; a
                        // poll thread started while the value is already true keeps running and
                        // can later report the disconnect.
                        _Stop = true;
                    }

                    if (_IsUpdating == false && _NotifyFromNow)
                    {
                        if (UsbConnectionChanged != null)
                        {
                            // Sender is null because the class is static; handlers run on the poll
                            // thread, since CheckUSB is the only writer of this property.
                            UsbConnectionChanged.Invoke(null, new UsbConnectionEventArgs(value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if Device is on BootLoader, false if not
        /// </summary>
        public static bool IsInBootloaderMode
        {
            get
            {
                // Restarts polling, then waits up to 5000 ms for UsbAlive; each pass also calls
                // Waiting, which retries opening the bootloader connection, so one pass takes at
                // least about 20 ms.
                StartCheckUsb();
                DateTime startedTime = DateTime.Now;
                DateTime position = startedTime;
                while (!UsbAlive && (position - startedTime).TotalMilliseconds < 5000)
                {
                    position = DateTime.Now;
                    Waiting();
                    Thread.Sleep(10);
                }
                // Stops the poll thread before returning, so UsbAlive keeps its last polled value
                // afterwards.
                _Stop = true;
                return UsbAlive;
            }
        }

        /// <summary>
        /// True if Device is on standard mode 
        /// </summary>
        public static bool IsInStandardMode
        {
            get
            {
                // Reports standard mode only when exactly one virtual COM port matches these two
                // identifiers; zero ports or two or more both give false.
                List<string> virtualComPorts = GeneralSearcher.GetVirtualComPorts("18D9", "0200");
                return virtualComPorts != null && virtualComPorts.Count == 1;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// This event submits information like progress 
        /// </summary>
        public static event EventHandler<FirmwareUpdatingEventArgs> FirmwareUpdating;

        /// <summary>
        /// This event fire when the Device is connected (True) or disconnected (False)
        /// </summary>
        public static event EventHandler<UsbConnectionEventArgs> UsbConnectionChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Class is only static, ignore this Constructor
        /// </summary>
        private Bweb9108UpdateHelper()
        {
        }

        #endregion

        #region Methods  (Public)

        /// <summary>
        /// This Method asynchronously prepares the Device for Update.
        /// Please use this way if you want to insert an action like 
        /// "Please remove the device and connect again while the Device is in bootloader mode"
        /// To do this you may register to the UsbConnectionChanged event
        /// </summary>
        public static void PrepareForUpdateAsync()
        {
            // The caller gets no result from the background thread; progress is visible only
            // through UsbConnectionChanged.
            Thread workerThread = new Thread(PrepareForUpdate) { IsBackground = true };
            workerThread.Start();
        }

        /// <summary>
        /// This Method prepares the Device for Update.
        /// Please use this way if you want to insert an action like 
        /// "Please remove the device and connect again while the Device is in bootloader mode"
        /// To do this you may register to the UsbConnectionChanged event
        /// </summary>
        public static void PrepareForUpdate()
        {
            // Resets polling state first; writing _UsbAlive directly raises no event, and
            // _NotifyFromNow enables UsbConnectionChanged from here until Update finishes.
            _Stop = false;
            _UsbAlive = false;
            _NotifyFromNow = true;

            // Only a device in standard mode is sent the bootloader command; one already in
            // bootloader mode goes straight to waiting.
            if (IsInStandardMode)
            {
                OpenSerialPort();
                SwitchToBootloaderMode();
            }

            // Blocks with no timeout until the bootloader connection opens.
            WaitBootLoader();
        }

        /// <summary>
        /// This Method asynchronously performs the Update.
        /// It fires the FirmwareUpdating event for submit the progress
        /// And the UsbConnectionChanged event for submit is Device is connected or not.
        /// </summary>
        /// <param name="filePath"> This package knows two file types (.zip containted .s19 and only .s19)</param>
        public static void UpdateAsync(string filePath)
        {
            Thread workerThread = new Thread(Update) {Name = "UpdateAsync-Thread: (" + DateTime.Now.ToString() +")", IsBackground = true};
            // FilePath is set on the calling thread before Start, so a missing file throws here
            // and no update thread runs.
            FilePath = filePath;
            workerThread.Start();
        }

        /// <summary>
        /// This Method performs the Update.
        /// It fires the FirmwareUpdating event for submit the progress
        /// And the UsbConnectionChanged event for submit is Device is connected or not.
        /// </summary>
        /// <param name="filePath"> This package knows two file types (.zip containted .s19 and only .s19)</param>
        public static void Update(string filePath)
        {
            // Sets and checks the path, then runs the same locked update as UpdateAsync, but on
            // the current thread.
            FilePath = filePath;
            Update();
        }

        /// <summary>
        /// This Method gets the reading of the firmware version number
        /// </summary>
        public static string GetSymelorVersionNo()
        {
            try
            {
                // Opens the serial port on demand; if no device is found, _Device stays null and
                // the method returns null.
                if (_Device == null || !_Device.IsOpen)
                {
                    OpenSerialPort();
                }

                if (_Device != null && _Device.IsOpen)
                {
                    // The command bytes are sent as given, and WaitOne then waits without a
                    // timeout until the DataReceived handler stores a reply.
                    List<byte> sendBytes = new List<byte>();
                    sendBytes.Add(0x05);
                    sendBytes.Add(0x00);
                    sendBytes.Add(0xC2);
                    sendBytes.Add(0x01);
                    sendBytes.Add(0x66);
                    sendBytes.Add(0x0D);
                    _Device.SendData(sendBytes);
                    _WaitEvent.WaitOne();
                    // The reply is decoded by GetVersionNoAsString, which drops its first two and
                    // last two bytes.
                    string result = GetVersionNoAsString(_RecievedData.ToArray());
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("GetSymelorVersionNo: " + result));
                    }
                    return result;
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }

            // Null means no open device or an error, which is logged but not rethrown.
            return null;
        }

        /// <summary>
        /// This Method gets the reading of the bootloader version number
        /// </summary>
        public static string GetBootloaderVersionNo()
        {
            // Reads 12 bytes through a USB control-in request; on success all 12 are turned into a
            // string, on failure or exception null is returned.
            byte[] resBuf = new byte[12];

            try
            {
                if (modFunctionsWinUSB.fnWinusb_ControlIn(0x86, 0x00, 0x00, 12, ref resBuf))
                {
                    string result = resBuf.ToAsciiString();
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("GetBootloaderVersionNo: " + result));
                    }
                    return result;
                }
                else
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, String.Format("GetBootloaderVersionNo; Could not determine Version Number"));
                    }
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }

            return null;
        }

        /// <summary>
        /// This Method switches the Device into standard mode.
        /// Only use this, if you use the "PrepareForUpdate" without the "Update" method.
        /// </summary>
        public static void Resume()
        {
            // Needs the bootloader connection opened by PrepareForUpdate; it sends the
            // standard-mode request and waits for the device to drop off USB.
            SwitchToStandardMode();
        }

        /// <summary>
        /// Closes the serial interface while the firmware update process. The method do nothing if the port is already closed.
        /// </summary>
        public static void CloseSerialPort()
        {
            try
            {
                // _Device is not cleared, so the next OpenSerialPort sees IsOpen false and looks
                // the device up again.
                if (_Device != null)
                {
                    _Device.Close();
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        #endregion

        #region Methods  (private)

        private static void Update()
        {
            // Serializes whole updates; _IsUpdating keeps connection events quiet for the
            // duration.
            lock (_LockObject)
            {
                _IsUpdating = true;
                try
                {
                    // The library reads the image path from this static field, so it must be set
                    // before the steps run.
                    extendedFunctions.s19FilePath = _S19FilePath;
                    // Erase, blank check and verify log and swallow their own errors, and every
                    // step is skipped when UsbAlive is false; only a ProgramMCU exception or one
                    // thrown by an event handler reaches the catch below.
                    UsbInstall();
                    FireFirmwareUpdatingEvent(UpdateStatus.SwitchToStandardMode);
                    SwitchToStandardMode();
                }
                catch (Exception exception)
                {
                    // On failure, Failed is reported with progress 0 and the device is not
                    // switched back to standard mode.
                    if (_Device != null && _Device.IsOpen)
                    {
                        _Device.Close();
                    }

                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                    }
                    FireFirmwareUpdatingEvent(UpdateStatus.Failed);
                }
                finally
                {
                    // Reset on every exit, so later connection changes go unreported until
                    // PrepareForUpdate is called again.
                    _NotifyFromNow = false;
                    _IsUpdating = false;
                    if (_Device != null && _Device.IsOpen)
                    {
                        _Device.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Fires the progress event for the given update status.
        /// </summary>
        /// <param name="status"></param>
        private static void FireFirmwareUpdatingEvent(UpdateStatus status)
        {
            // Statuses without a case, such as Failed, are reported with progress 0.
            int progress = 0;

            switch (status)
            {
                case UpdateStatus.EreaseMemory:
                    progress = 10;
                    break;
                case UpdateStatus.BlankCheck:
                    progress = 20;
                    break;
                case UpdateStatus.ProgramMCU:
                    progress = 30;
                    break;
                case UpdateStatus.VerifyDevice:
                    progress = 60;
                    break;
                case UpdateStatus.SwitchToStandardMode:
                    progress = 90;
                    break;
                case UpdateStatus.Finished:
                    progress = 100;
                    break;
            }

            // Raise event
            if (FirmwareUpdating != null)
            {
                FirmwareUpdating.Invoke(null, new FirmwareUpdatingEventArgs(status, progress));
            }
        }

        private static void WaitBootLoader()
        {
            // One open attempt is made first; if it fails, polling starts when the device is no
            // longer in standard mode, and Waiting retries every 10 ms until bJM128_Working
            // becomes true.
            Thread.Sleep(10);
            if (!modFunctionsWinUSB.bJM128_Working)
            {
                modFunctionsWinUSB.bJM128_Working = modFunctionsWinUSB.fnWinusb_OpenConfig_DeviceB();
                Thread.Sleep(10);
            }

            if (!IsInStandardMode)
            {
                StartCheckUsb();
            }

            // There is no timeout; this loop runs until the bootloader connection opens.
            while (!modFunctionsWinUSB.bJM128_Working)
            {
                Waiting();
            }
        }

        private static void Waiting()
        {
            // Each retry sleeps 10 ms and tries to open the configuration again; on success the
            // poll thread is restarted, and that thread keeps polling if UsbAlive is already true.
            Thread.Sleep(10);
            modFunctionsWinUSB.bJM128_Working = modFunctionsWinUSB.fnWinusb_OpenConfig_DeviceB();
            if (modFunctionsWinUSB.bJM128_Working)
            {
                _Stop = true;
                StartCheckUsb();
            }
        }

        private static void CheckUSB()
        {
            // Polls with no pause between calls; the loop ends when _Stop is set by StartCheckUsb,
            // Waiting, IsInBootloaderMode, SwitchToStandardMode or a false-to-true change of
            // UsbAlive.
            while (!_Stop)
            {
                UsbAlive = modFunctionsWinUSB.fnWinusbAlive();
            }
        }

        private static void StartCheckUsb()
        {
            lock (_PollLock)
            {
                // The old thread is stopped and joined before _Stop is cleared; clearing it first
                // would let the old loop keep running beside the new one.
                _Stop = true;
                if (_PollThread != null)
                {
                    _PollThread.Join();
                }
                _Stop = false;
                _PollThread = new Thread(CheckUSB) { IsBackground = true };
                _PollThread.Start();
            }
        }

        /// <summary>
        /// Open the virtual comport of the device firmware
        /// </summary>
        private static void OpenSerialPort()
        {
            if (_Device == null || !_Device.IsOpen)
            {
                SerialSettings serialSettings = new SerialSettings();
                serialSettings.BaudRate = 115200;
                serialSettings.Parity = Parity.None;
                serialSettings.DataBits = 8;
                serialSettings.StopBits = StopBits.One;

                VirtualSerialDeviceManager<GeneralSearcher> searcher =
                    new VirtualSerialDeviceManager<GeneralSearcher>(0x18D9, 0x0200, serialSettings);
                // The first matching device is used; when none is found, _Device keeps its
                // previous value.
                ReadOnlyCollection<IDevice> devices = searcher.Lookup();
                if (devices != null && devices.Count > 0)
                {
                    _Device = devices[0];
                    // The handler is attached before Open, so a reply arriving right after opening
                    // is not missed.
                    _Device.DataReceived += OnSerialDriverDataReceived;
                    _Device.Open();
                }
            }
        }

        private static bool IsDeviceSetToStandardMode()
        {
            // Unlike IsInStandardMode, any count above zero counts as standard mode.
            List<string> virtualComPorts = GeneralSearcher.GetVirtualComPorts("18D9", "0200");
            if (virtualComPorts != null && virtualComPorts.Count > 0)
            {
                return true;
            }
            return false;
        }

        private static void OnSerialDriverDataReceived(object sender, DeviceDataReceivedEventArgs e)
        {
            // The reply is stored before Set, so a waiter released by the AutoResetEvent finds it;
            // a second reply that arrives before the waiter reads replaces the first.
            _RecievedData = e.Data;
            _WaitEvent.Set();
        }

        private static string GetVersionNoAsString(byte[] data)
        {
            // count starts at 2 and the requested length is data.Length minus 4, so a 10-byte
            // reply asks for 6 bytes starting at index 2.
            int count = 2;
            return data.ToByteArray(ref count, data.Length - count - 2).ToAsciiString();
        }

        private static void SwitchToBootloaderMode()
        {
            try
            {
                // Does nothing unless the serial port is open; after the reply arrives the port is
                // closed, and PrepareForUpdate moves on to WaitBootLoader.
                if (_Device != null && _Device.IsOpen)
                {
                    List<byte> sendBytes = new List<byte>();
                    sendBytes.Add(0x04);
                    sendBytes.Add(0x80);
                    sendBytes.Add(0x1F);
                    sendBytes.Add(0x00);
                    sendBytes.Add(0x00);
                    _Device.SendData(sendBytes);
                    _WaitEvent.WaitOne();
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("SwitchToBootloaderMode; Switched Device to Bootloader-Mode successfully"));
                    }
                    _Device.Close();
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("SwitchToBootloaderMode; Switched Device to Bootloader-Mode successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        private static void UsbInstall()
        {
            // Each status event is raised before its step, so progress 10, 20, 30 and 60 mark the
            // start of erase, blank check, programming and verify.
            FireFirmwareUpdatingEvent(UpdateStatus.EreaseMemory);
            EraseDevice();
            FireFirmwareUpdatingEvent(UpdateStatus.BlankCheck);
            BlankCheck();
            FireFirmwareUpdatingEvent(UpdateStatus.ProgramMCU);
            ProgramMCU();
            FireFirmwareUpdatingEvent(UpdateStatus.VerifyDevice);
            VerifyDevice();
        }

        private static void EraseDevice()
        {
            try
            {
                // Skipped without notice when the poll thread has not seen the device; a false
                // result is only logged, so the update goes on to the next step.
                if (UsbAlive)
                {
                    if (extendedFunctions.EraseMemory())
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("EraseDevice: successfully"));
                        }
                    }
                    else
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, String.Format("EraseDevice: not successfully"));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("EraseDevice: not successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        private static void BlankCheck()
        {
            try
            {
                // Same pattern as EraseDevice: skipped when UsbAlive is false, and a failed check
                // is only logged.
                if (UsbAlive)
                {
                    if (extendedFunctions.VerifyBlankCheck())
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("BlankCheck: successfully"));
                        }
                    }
                    else
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, String.Format("BlankCheck: not successfully"));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("BlankCheck: not successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        private static void ProgramMCU()
        {
            try
            {
                if (UsbAlive)
                {
                    if (extendedFunctions.ProgramDevice())
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("ProgramMCU: successfully"));
                        }
                    }
                    else
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, String.Format("ProgramMCU: not successfully"));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("ProgramMCU: not successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
                // Rethrown, unlike the other steps, so a programming exception skips verify and
                // standard mode and makes Update report Failed.
                throw;
            }
        }

        private static void VerifyDevice()
        {
            try
            {
                if (UsbAlive)
                {
                    // The verify call's result is not checked, so success is logged whenever it
                    // returns without throwing.
                    extendedFunctions.VerifyDeviceMcu();
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("VerifyDevice: successfully"));
                    }
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("VerifyDevice: not successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        private static void SwitchToStandardMode()
        {
            byte[] resBuffer = new byte[12];
            try
            {
                Thread.Sleep(1000);
                // Switch to Standard-Mode
                modFunctionsWinUSB.fnWinusb_ControlOut(0x85, 0x00, 0x00, 0x00, resBuffer);

                DateTime startedTime = DateTime.Now;
                DateTime position = startedTime;
                // Waits up to 5000 ms for the poll thread to report the device gone; Finished is
                // raised even when the time runs out.
                while (UsbAlive && (position - startedTime).TotalMilliseconds < 5000)
                {
                    position = DateTime.Now;
                    Thread.Sleep(10);
                }

                // Stops polling and clears the flags directly, without raising
                // UsbConnectionChanged, so the next PrepareForUpdate opens the bootloader
                // connection from scratch.
                _Stop = true;
                _UsbAlive = false;
                modFunctionsWinUSB.bJM128_Working = false;
                FireFirmwareUpdatingEvent(UpdateStatus.Finished);
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, String.Format("SwitchToStandardMode; Switched Device to Standard-Mode successfully"));
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so Update never sees a failure from this step,
                // and Finished is not raised in that case.
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, String.Format("SwitchToStandardMode; Switched Device to Standard-Mode successfully"));
                }
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Progress event data; the internal constructor means only this assembly creates instances,
    /// and Progress is the percentage chosen in FireFirmwareUpdatingEvent.
    /// </summary>
    [Serializable]
    public class FirmwareUpdatingEventArgs : EventArgs
    {
        #region Properties

        public int Progress { get; private set; }

        public UpdateStatus Status { get; private set; }

        #endregion

        #region Constructors

        internal FirmwareUpdatingEventArgs(UpdateStatus status, int progress)
        {
            Status = status;

            Progress = progress;
        }

        #endregion
    }

    /// <summary>
    /// Connection event data, created only by the UsbAlive setter with the newly polled state.
    /// </summary>
    [Serializable]
    public class UsbConnectionEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// True if connected, false if not
        /// </summary>
        public bool IsConnected { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an new instance
        /// </summary>
        /// <param name="isConnected"></param>
        internal UsbConnectionEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        #endregion
    }

    #endregion
}

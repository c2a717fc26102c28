/*
 * Drives a device on USB through the LldUsb singleton. Opening a connection enumerates the USB
 * devices and picks one of type PD1364. It opens that device by location and serial number, then
 * starts a background receiver thread. The thread polls the device's receive queue and routes each
 * byte by the current Mode, to frames, single update bytes, raw bytes or text lines. _Connectable,
 * _ReceiveThread and _ThreadAlive are shared between the open methods, the receiver and the close
 * thread. Closing runs on its own thread, and a new open waits until that thread has closed the
 * device and set _Connectable again. RemoteBaudRateChanged chains a close and a retried reopen.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Symelor.Garlenor.SmartCom.Control;  // SystemLog
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Update;  // IUpdateDriver
using Symelor.Pd.Usb;


namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// This is a real USB (Universal Serial Bus) device.
    /// </summary>
    internal class HldUsb : HighLevelDriver, IUpdateDriver
    {
        /// <summary>
        /// Registry section from which every timeout, retry count and delay in this class is read;
        /// each Read call gives its own default.
        /// </summary>
        private const string _UsbSettings = "USB Settings";
        private SystemLog _Log;
        /// <summary>
        /// Loop condition of UsbReceiveThread; the open methods set it true before starting the
        /// thread and ClosePhysicalThread clears it to stop the loop.
        /// </summary>
        private bool _ThreadAlive;
        /// <summary>
        /// Gate for opening: true at construction, set false after a successful open, and set true
        /// again only at the very end of ClosePhysicalThread. Both open methods poll it before
        /// doing anything else.
        /// </summary>
        private bool _Connectable;
        /// <summary>
        /// Start-up handshake: the open methods clear it, the receiver sets it as its first step,
        /// and the opener spins in 10 ms steps until it sees the thread running.
        /// </summary>
        private bool _ReceiverThreadStartedUp;
        /// <summary>
        /// Frame being assembled in FrameMode; while null, no opening delimiter has been seen and
        /// non-delimiter bytes are dropped.
        /// </summary>
        private HighLevelFrame _ReceivedFrame;
        /// <summary>
        /// Text gathered byte by byte in the other receive modes until StringEndsWithNewline
        /// reports a line end.
        /// </summary>
        private string _ReceivedText;
        /// <summary>
        /// Non-null while a connection is open; both open methods refuse to open while it is set,
        /// and ClosePhysicalThread resets it to null.
        /// </summary>
        private Thread _ReceiveThread;
        /// <summary>
        /// Appended as a separate write after every string sent by WriteString.
        /// </summary>
        private string _newlineSend;
        #region New


        /// <summary>
        /// Create an instance of the USB HLD for the given SmartCom Channel.
        /// </summary>
        public HldUsb(int channel)
          : base(channel)
        {
            _Log = new SystemLog(this._Channel, this.ToString());
            _FrameArrayList = new FrameCollection();

            _newlineSend = "\r\n";
            // Starts true so the first open does not wait for a close that never happened.
            this._Connectable = true;

            // Make sure the USB DLL is loaded immediately for faster response on "enumerate USB devices"
            LldUsb.GetInstance();
        }


        internal override void Configure(ConfigBase config)
        {
            base.Configure(config);
        }

        #endregion


        #region Properties

        internal override EnumMode Mode
        {
            get
            {
                return base.Mode;
            }
            set
            {
                base.Mode = value;
            }
        }

        /// <summary>
        /// Returns instances of available USB devices
        /// </summary>
        internal static List<UsbDeviceInfo> UsbDevices
        {
            get
            {
                // Each read enumerates the bus again through LldUsb; no list is cached.
                return LldUsb.GetFTDevices();
            }
        }



        /// <summary>
        /// Returns true if any USB device with FTDI drivers is available.
        /// </summary>
        internal static bool UsbDeviceAvailable
        {
            get
            {
                int devs = 0;
                try
                {
                    // Any exception from counting is treated as zero devices, so the property
                    // reports false instead of throwing.
                    devs = LldUsb.GetFTDeviceCount();
                }
                catch
                {
                    devs = 0;
                }
                return devs > 0;
            }
        }


        #endregion


        /// <summary>
        /// Returns true if any USB device with FTDI drivers is available.
        /// </summary>
        internal override bool CarrierAvailable
        {
            get
            {
                // RemoteBaudRateChanged polls this to learn when a device has come back on the
                // bus.
                return HldUsb.UsbDeviceAvailable;
            }
        }


        /// <summary>
        /// Open communication with the PD by connecting the USB Port.
        /// This uses the SerialNumber and LocationId information from UsbDeviceInfo to
        /// make sure we're connected to the correct UsbDevice.
        /// </summary>
        /// <returns>True if the connection could be established.</returns>
        internal override bool OpenPhysicalForPdUpdate(BaudRate remoteRate)
        {
            // Deadline for waiting on _Connectable; the registry value is in seconds with a
            // default of 2, so it is shorter than the 4 used by OpenPhysical.
            DateTime timeout = DateTime.Now + new TimeSpan(0, 0, 0, SystemRegistry.Read(_UsbSettings, "TimeoutPdUpdate", 2), 0);

            List<UsbDeviceInfo> usbDevices = null;
            // Waits for a close thread that is still running to finish releasing the device.
            while (!_Connectable && (DateTime.Now < timeout))
            {
                Thread.Sleep(50);
            }

            if (DateTime.Now > timeout)
            {
                _Log.WriteError("Timeout while opening physical USB");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            // A live receiver means a connection is still open, and a second open would start a
            // second reader on the same device.
            if (_ReceiveThread != null)
            {
                _Log.WriteError("Receiver Thread is not null");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            UsbDeviceInfo usbPd = null;
            try
            {
                // A null list and an enumeration failure both end as HldCarrierNotAvailable. The
                // inner throw is also caught by the catch below, logged and replaced by a new
                // exception.
                usbDevices = LldUsb.GetFTDevices();
                if (usbDevices == null)
                {
                    _Log.WriteError("No USB device found");
                    throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
                }
            }
            catch (Exception exc)
            {
                _Log.WriteException(exc);
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            // Scan the USB Devices for a PD1364
            foreach (UsbDeviceInfo UsbDevice in usbDevices)
            {
                _Log.Write("USB Device found: " + UsbDevice.ToString());
                // Every device is logged; if several are of type PD1364, the last one in the list
                // is used.
                if (UsbDevice.Device == UsbDeviceInfo.DeviceType.PD1364)
                {
                    usbPd = UsbDevice;
                }
            }


            if (usbPd == null)
            {
                _Log.WriteError("No PD1364 found, return");
                // A missing PD is the one failure reported as false instead of an exception;
                // RemoteBaudRateChanged treats it as not ready yet and tries again.
                return false;
            }

            // A nonzero status from the low-level open counts as failure.
            if (LldUsb.GetInstance().Open_USB_Device(usbPd.LocationId, usbPd.SerialNumber) != 0)
            {
                _Log.WriteError("Error while opening USB device");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            // The device is reset right after opening on this path, before its settings are
            // applied.
            LldUsb.GetInstance().Reset_USB_Device();
            LldUsb.GetInstance().SetSettings();

            _Log.Write("USB Connected using " + remoteRate.ToString() + " Baud, Device = " + usbPd.LocationId.ToString());
            _ThreadAlive = true;
            _ReceiverThreadStartedUp = false;
            _ReceiveThread = new Thread(new ThreadStart(UsbReceiveThread));
            _ReceiveThread.Name = "USB Receiver";
            _ReceiveThread.IsBackground = true;
            // Highest priority on this path; OpenPhysical uses AboveNormal.
            _ReceiveThread.Priority = ThreadPriority.Highest;
            _ReceiveThread.Start();
            while (!_ReceiverThreadStartedUp)
                Thread.Sleep(10);

            // Blocks further opens until a close completes.
            _Connectable = false;

            return true;
        }


        /// <summary>
        /// Open communication with the PD by connecting the USB Port.
        /// This uses the SerialNumber and LocationId information from UsbDeviceInfo to
        /// make sure we're connected to the correct UsbDevice.
        /// </summary>
        /// <returns>True if the connection could be established.</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        internal override bool OpenPhysical(BaudRate remoteRate)
        {
            // Deadline in seconds from the registry, default 4, bounding only the wait on
            // _Connectable.
            DateTime timeout = DateTime.Now + new TimeSpan(0, 0, 0, SystemRegistry.Read(_UsbSettings, "OpenPhysicalTimeout", 4), 0);
            List<UsbDeviceInfo> usbDevices = null;

            while (!_Connectable && (DateTime.Now < timeout))
            {
                Thread.Sleep(50);
            }

            if (DateTime.Now > timeout)
            {
                _Log.WriteError("Timeout while opening physical USB");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            if (_ReceiveThread != null)
            {
                _Log.WriteError("Receiver Thread is not null");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            bool foundUsbPd = false;
            int tryOpenFtdi = 0;
            UsbDeviceInfo usbPd = null;
            // #0012932: find USB-Device Unkown on moment of calling USB open
            bool foundUsbUnkown = false;

            // With the defaults of 4, 400 and 200, scans 0 to 4 sleep 400, 600, 800, 1000 and 1200
            // ms. Scan 5 finds tryOpenFtdi at 5, which is greater than 4, and throws. That makes
            // six scans and 4000 ms of waiting in all.
            int numberOfTriesToOpenUsb = SystemRegistry.Read(_UsbSettings, "OpenPhysicalMaxLoops", 4);
            int delayBase = SystemRegistry.Read(_UsbSettings, "OpenPhysicalLoopDelayBase", 400);
            int delayIncrement = SystemRegistry.Read(_UsbSettings, "OpenPhysicalLoopDelayIncrement", 200);
            while (!foundUsbPd)
            {
                try
                {
                    usbDevices = LldUsb.GetFTDevices();
                    if (usbDevices == null)
                    {
                        _Log.WriteError("No USB device found");
                        throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
                    }
                }
                catch (Exception exc)
                {
                    _Log.WriteException(exc);
                    throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
                }

                // Cleared each pass so a match from an earlier scan is never used.
                usbPd = null;
                // Scan the USB Devices for a PD1364
                foreach (UsbDeviceInfo UsbDevice in usbDevices)
                {
                    _Log.Write("USB Device found: " + UsbDevice.ToString());
                    if (UsbDevice.Device == UsbDeviceInfo.DeviceType.PD1364)
                    {
                        usbPd = UsbDevice;
                    }
                    // #0012932: find USB-Device Unkown on moment of calling USB open
                    else if (UsbDevice.Device == UsbDeviceInfo.DeviceType.Unkown)
                    {
                        foundUsbUnkown = true;
                    }
                }
                if (usbPd == null)
                {
                    _Log.WriteError("No PD1364 found, try #" + tryOpenFtdi.ToString());

                    // #0012932: find USB-Device Unkown on moment of calling USB open
                    if ((tryOpenFtdi > numberOfTriesToOpenUsb) || !foundUsbUnkown)
                    {
                        throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
                    }
                    Thread.Sleep(delayBase + tryOpenFtdi * delayIncrement);
                }
                else
                {
                    foundUsbPd = true;
                }

                ++tryOpenFtdi;
            }

            if (LldUsb.GetInstance().Open_USB_Device(usbPd.LocationId, usbPd.SerialNumber) != 0)
            {
                _Log.WriteError("Error while opening USB device");
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            // Unlike OpenPhysicalForPdUpdate, no reset is done before applying the settings.
            LldUsb.GetInstance().SetSettings();

            _Log.Write("USB Connected using " + remoteRate.ToString() + " Baud, Device = " + usbPd.LocationId.ToString());
            _ThreadAlive = true;
            _ReceiverThreadStartedUp = false;
            _ReceiveThread = new Thread(new ThreadStart(UsbReceiveThread));
            _ReceiveThread.Name = "USB Receiver";
            _ReceiveThread.IsBackground = true;
            _ReceiveThread.Priority = ThreadPriority.AboveNormal;
            _ReceiveThread.Start();
            while (!_ReceiverThreadStartedUp)
                Thread.Sleep(10);

            _Connectable = false;

            return true;
        }


        /// <summary>
        /// Close the physical Port
        /// </summary>
        internal override void ClosePhysical(bool delayed)
        {
            // Nothing happens without a receiver. Otherwise the close runs on a new thread and
            // this method returns at once. _Connectable stays false until that thread ends, so an
            // open made right after this call waits for the close.
            if (_ReceiveThread != null)
            {
                Thread closeThread = new Thread(new ThreadStart(ClosePhysicalThread));
                closeThread.Name = "Close USB Thread ";
                closeThread.Priority = ThreadPriority.BelowNormal; //make sure we don't interrupt PD reset in SC and vice versa
                closeThread.Start();
            }
        }



        /// <summary>
        /// Closes the USB connection.
        /// </summary>
        private void ClosePhysicalThread()
        {
            SystemDebugLog.WriteLine("Closing USB");
            try
            {
                // Clearing the flag lets the receiver leave its loop at the next check; Join then
                // waits up to 4 seconds for it.
                _ThreadAlive = false;
                if (_ReceiveThread != null)
                {
                    if (!_ReceiveThread.Join(new TimeSpan(0, 0, 4)))
                    {
                        _Log.WriteError("Join failed");
                        // Aborting raises ThreadAbortException in the receiver, which catches it
                        // and logs it.
                        _ReceiveThread.Abort();

                    }
                }
            }
            catch (Exception exc)
            {
                _Log.WriteException(exc);
                SystemDebugLog.WriteLine(exc.Message);
            }
            finally
            {
                // These steps run whether or not the join succeeded: the handle is cleared, the
                // device is reset and closed, and after a 500 ms pause new opens are allowed.
                _ReceiveThread = null;
                LldUsb.GetInstance().Reset_USB_Device();
                LldUsb.GetInstance().Close_USB_Device();

                Thread.Sleep(500);
                this._Connectable = true;

            }
            SystemDebugLog.WriteLine("ClosePhysicalThread finished");
        }


        /// <summary>
        /// Clear the USB buffers.
        /// </summary>
        internal override void PurgeBuffers()
        {
            // The device's input and output queues are purged before the base class clears its own
            // buffers.
            LldUsb.GetInstance().Purge_USB_Device_In();
            LldUsb.GetInstance().Purge_USB_Device_Out();
            base.PurgeBuffers();
        }


        internal override void PutReceivedFrameToClient()
        {
            // Frames are copied and the list emptied under the lock, then delivered outside it.
            // Handlers therefore run without holding the lock, and the receiver can keep adding
            // frames. When called from the receiver, handlers run on that thread.
            FrameCollection clonedFrames = new FrameCollection();
            // Clone the Frames
            lock (_FrameArrayList)
            {
                foreach (HighLevelFrame frame in _FrameArrayList)
                {
                    clonedFrames.Add(frame);
                }
                // Delete old ones
                _FrameArrayList.Clear();
            }

            // now send off the received frames
            foreach (HighLevelFrame frame in clonedFrames)
            {
                ShotEventFrameReceived(frame);
            }
        }



        /// <summary>
        /// This function resets the USB to recovert from lock-up
        /// </summary>
        internal void ResetUsb()
        {
            // ClosePhysical may start the close thread, and the same close steps are then also run
            // on the calling thread before a final reset of the device.
            ClosePhysical(false);
            ClosePhysicalThread();
            LldUsb.GetInstance().Reset_USB_Device();
        }


        /// <summary>
        /// Closes the port, waits for a device to reappear on the bus, then reopens it through
        /// OpenPhysicalForPdUpdate with retries.
        /// </summary>
        internal override void RemoteBaudRateChanged(BaudRate remoteRate)
        {
            _Log.Write("Re-opened USB Port at Speed " + remoteRate.ToString());
            SystemRegistry usbSettings = new SystemRegistry(_UsbSettings);
            // Seconds allowed for a device to reappear; the registry default is 15.
            TimeSpan maxWaitForChange = new TimeSpan(0, 0, 0, usbSettings.Read("BaudRateChangeTimeout", 15), 0);
            TimeSpan durationToFindUSB;
            DateTime timeOut = DateTime.Now + maxWaitForChange;
            DateTime start = DateTime.Now;
            ClosePhysical(false);
            // Polls CarrierAvailable without sleeping and throws once the deadline has passed.
            while (!CarrierAvailable)
            {
                if (DateTime.Now > timeOut)
                {
                    SystemDebugLog.WriteLine("No FTDI USB Device found on Bus, aborting");
                    throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
                }
            }
            durationToFindUSB = DateTime.Now - start;
            SystemDebugLog.WriteLine("Time for finding USB: " + durationToFindUSB.ToString());

            bool usbOpened = false;

            // With the defaults there are up to 30 attempts. Each attempt first waits on
            // _Connectable inside OpenPhysicalForPdUpdate, which the close thread sets after its
            // 500 ms pause.
            int openUsbRetries = usbSettings.Read("BaudRateChangeRetries", 30);
            int openUsbDelayBase = usbSettings.Read("BaudRateChangeDelayBase", 250);
            int openUsbDelayIncrement = usbSettings.Read("BaudRateChangeDelayIncrement", 15);

            for (int i = 0; (i < openUsbRetries) && (!usbOpened); ++i)
            {
                try
                {
                    if (OpenPhysicalForPdUpdate(remoteRate))
                    {
                        usbOpened = true;
                    }
                    else
                    {
                        SystemDebugLog.WriteLine("PD is not ready yet, try #" + i.ToString());
                        // The PD was not found; this wait uses fixed numbers, not the registry
                        // values. At i = 4 it sleeps 250 + 60 = 310 ms.
                        Thread.Sleep(250 + i * 15);
                    }
                }
                // #0014503: Smartcom wrongly locks out during USB connection
                catch (SmartComException exc)
                {
                    _Log.Write("Looks like we can't open USB");
                    // After a failed open, the wait is the base delay plus 1 + i times the
                    // increment; at i = 2 with the defaults that is 250 ms and then 31 ms.
                    Thread.Sleep(openUsbDelayBase);
                    SystemDebugLog.WriteLine(exc.Message);
                    Thread.Sleep(1 + i * openUsbDelayIncrement);
                }
                catch (Exception exc)
                {
                    SystemDebugLog.WriteLine("Can't open USB: " + exc.Message);
                    _Log.WriteException(exc);
                    Thread.Sleep(250);
                }
            }
            if (usbOpened == false)
            {
                // Reached only after every attempt failed or returned false.
                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }
        }


        internal override void WriteFrame(HighLevelFrame frame)
        {
            // Calculate CRC
            frame.SetCRC();

            // Get binary representation 
            byte[] data = frame.GetBinaryFrame();

            _Log.Write("Writing USB Frame " + frame.ToString(), data, SystemLog.CssClass.SendFrame);
            LldUsb.GetInstance().Write_Frame(data);
        }


        /// <summary>
        /// Send String to PD
        /// </summary>
        internal override void WriteString(string text)
        {
            // log
            _Log.Write("Writing String: " + text);
            // The text and the line ending go out as two separate writes to the device.
            LldUsb.GetInstance().Write_Data_String(text);
            LldUsb.GetInstance().Write_Data_String(_newlineSend);
        }



        public override string ToString()
        {
            return "HLD USB";
        }


        private void UsbReceiveThread()
        {
            // Set before the loop so the waiting open method can return.
            _ReceiverThreadStartedUp = true;
            try
            {
                while (_ThreadAlive)
                {
                    byte ReceivedByte;
                    byte[] UsbInBuffer;
                    int Result = 0;

                    // Reduced sleep to 5 ms to improve data-rates
                    Thread.Sleep(5);


                    // Refreshes FT_RxQ_Bytes, which the next line reads to ask for exactly the
                    // queued byte count.
                    LldUsb.GetInstance().Get_USB_Device_Queue_Status();

                    if (LldUsb.GetInstance().FT_RxQ_Bytes > 0)
                    {
                        // Result is the number of bytes now in FT_In_Buffer; only that many are
                        // processed below.
                        Result = LldUsb.GetInstance().Read_Data_Bytes(LldUsb.GetInstance().FT_RxQ_Bytes);
                    }
                    else
                    {
                        Result = 0;
                    }

                    if (Result > 0)
                    {
                        // Get USB Inbuffer
                        UsbInBuffer = LldUsb.GetInstance().FT_In_Buffer;

                        // Write Incomming Characters to OutputBuffer
                        for (int n = 0; n < Result; ++n)
                        {
                            // Get Char and convert to Byte
                            ReceivedByte = UsbInBuffer[n];



                            // Check Receive Mode 
                            if (_Mode == EnumMode.FrameMode)
                            {
                                // Byte value 126 is the frame boundary. With no frame pending it
                                // opens one, and with a frame pending it closes and queues it. The
                                // sequence 126 A B 126 126 C 126 therefore gives two frames, one
                                // holding A B and one holding C.
                                if (ReceivedByte == 126)
                                {


                                    if (_ReceivedFrame == null)
                                    {
                                        _ReceivedFrame = new HighLevelFrame();
                                    }
                                    else
                                    {
                                        // Log frame to log
                                        _Log.Write("Frame received " + _ReceivedFrame.ToString(), _ReceivedFrame.GetUnescapedBinaryFrame(false), SystemLog.CssClass.ReceiveFrame);

                                        // Add Frame
                                        lock (_FrameArrayList)
                                        {
                                            _FrameArrayList.Add(_ReceivedFrame);
                                            // Cleared inside the lock so that the next boundary
                                            // byte starts a fresh frame.
                                            _ReceivedFrame = null;
                                        }
                                        // check if other frames were in the internal buffer from HLD:
                                        PutReceivedFrameToClient();

                                    }
                                }
                                else
                                {
                                    if (_ReceivedFrame != null)
                                    {
                                        _ReceivedFrame.AppendIncommingByte(ReceivedByte);
                                    }
                                }
                            }
                            else if (_Mode == EnumMode.UpdateMode)
                            {
                                // Each byte goes to subscribers of UpdateByteReceived; with none,
                                // the byte is dropped.
                                if (UpdateByteReceived != null)
                                {
                                    UpdateByteReceived(ReceivedByte);
                                }
                            }

                            else if (_Mode == EnumMode.DirectMode)
                            {
                                // Direct mode passes every byte on one at a time without any
                                // framing.
                                ShotEventBinaryDataReceived(ReceivedByte);
                            }
                            else
                            {
                                // Any other mode builds text, turning each byte into the char with
                                // the same numeric value.
                                _ReceivedText += Convert.ToChar(ReceivedByte).ToString();
                                // Passed by ref, so the helper can change the text before it is
                                // logged and raised.
                                if (StringEndsWithNewline(ref _ReceivedText))
                                {
                                    // log
                                    _Log.Write("Text received: " + _ReceivedText);

                                    // Pass text to higher layer
                                    ShotEventTextReceived(_ReceivedText);

                                    // clear local copy
                                    _ReceivedText = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // no characters to process
                        // let other threads run
                        Thread.Sleep(50);
                    }
                }
                // Reached only when _ThreadAlive was cleared.
                SystemDebugLog.WriteLine("USB Thread finished");
            }
            catch (ThreadAbortException exc)
            {
                _Log.Write("USB receive thread aborted: " + exc.Message);
            }
            catch (Exception exc)
            {
                // Any other exception ends the receiver after logging, while _ReceiveThread stays
                // set until ClosePhysicalThread clears it.
                _Log.WriteException(exc);
            }
        }

        /// <summary>
        /// Sends the update data.
        /// </summary>
        /// <param name="data">Update data.</param>
        public void UpdateWriteData(Byte[] data)
        {
            // Sends the bytes exactly as given, with no CRC or framing, unlike WriteFrame.
            LldUsb.GetInstance().Write_Frame(data);
        }


        /// <summary>
        /// Raised if a single byte is received (for SmartUpdate Feature).
        /// </summary>
        public event UpdateByteReceivedHandler UpdateByteReceived;
    }
}

/*
 * Drives SmartCom end to end against the Pd1364StandIn object _Pd over USB, and in some tests over
 * a TAPI modem line that the TAPI_STUB_LINES variable routes to a TCP port. The constructor
 * creates one _Pd per test and publishes its port through FTD2XX_STUB_DEVICES so the USB driver
 * finds it. Dispose disconnects the shared SmartComInterface and waits for _Pd to detach, so the
 * next test can open the device again. Job tests call Connect, then Run, which queues one job and
 * blocks until it finishes. Controller tests go through Call, which turns a callback API into a
 * blocking wait, and a modem test reconfigures the controller's TaskRunner. Download and Upload
 * build on Connect and Run to move one Elolegic file to and from _Pd.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using ContextBase = Symelor.Garlenor.DTO.ContextBase;
using UID = Symelor.Garlenor.DTO.UID;
using TimeZoneData = Symelor.Garlenor.DTO.Timing.TimeZoneData;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.SmartCom;
using Symelor.Garlenor.SmartCom.Controller;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Garlenor.SmartCom.Update;
using Symelor.Stubs.Pd1364;
using Xunit;
using FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE;
using RemoteControl = Symelor.Garlenor.SmartCom.PdRemoteControl.PdRemoteControl;
using RemoteTextReceivedHandler = Symelor.Garlenor.SmartCom.PdRemoteControl.RemoteTextReceivedHandler;

namespace Symelor.Garlenor.Tests
{
    /// <summary>
    /// SmartCom against the PD1364 stand-in (stubs/pd1364) on the USB path: HldUsb, LldUsb and
    /// FtdiDriverExtension over the FTD2XX.dll stand-in (stubs/ftd2xx), which carries the bytes of
    /// the device named in FTD2XX_STUB_DEVICES to the stand-in. One class, because SmartCom's
    /// interface, channels and update handler are process-wide singletons.
    /// </summary>
    public partial class SmartComTests : IDisposable
    {
        /// <summary>
        /// Firmware version _Pd is created with; the ATI0 reply and LoadProgrammerInfo are both
        /// checked against this exact 11-character text.
        /// </summary>
        private const string Version = "KEF_01.25SA";
        /// <summary>
        /// Upper bound for every WaitFor poll, Run and Call; only the firmware update waits longer,
        /// for 40 seconds.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly Pd1364StandIn _Pd;
        /// <summary>
        /// Process-wide instance, so a connection left open by one test would still be open in the
        /// next; Dispose brings it back to Disconnected.
        /// </summary>
        private readonly SmartComInterface _SmartCom;

        public SmartComTests()
        {
            // SmartCom's own log files go to the temporary folder instead of the home folder
            SmartComInterface.LogFilePath = Path.GetTempPath();
            _SmartCom = SmartComInterface.GetInstance();
            _Pd = new Pd1364StandIn(Version);
            // The last field of the entry is this test's _Pd port, which ties the listed USB
            // device to the _Pd just created.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", "0403,D7F8,86208620,Programmer 1364," + _Pd.Port);
        }

        /// <summary>
        /// Order matters: SmartCom is disconnected first, then the test waits for the driver's
        /// background close to detach _Pd, and only then is _Pd disposed and the variable cleared.
        /// </summary>
        public void Dispose()
        {
            // Tests that never connected SmartCom, such as the TapiThread and remote-control ones,
            // skip Disconnect, but the detach wait below still runs.
            if (_SmartCom.ConnectionState != ConnectionEventTypes.Disconnected)
            {
                _SmartCom.Disconnect();
                WaitFor(() => _SmartCom.ConnectionState == ConnectionEventTypes.Disconnected);
            }
            // the USB driver closes the device in the background; the next test opens it again
            WaitFor(() => !_Pd.Attached);
            _Pd.Dispose();
            // Cleared so no later test sees a port of a disposed _Pd.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or Wait has passed (about 400 polls at 20
        /// s), then asserts the condition once more, so a timeout fails the test instead of
        /// returning quietly.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now + Wait;
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        private void Connect()
        {
            // ConfigUsb selects the USB path through FTD2XX_STUB_DEVICES; Connect only starts the
            // connection, hence the wait for the Connected state.
            _SmartCom.Connect(new ConfigUsb());
            WaitFor(() => _SmartCom.ConnectionState == ConnectionEventTypes.Connected);
        }

        /// <summary>
        /// Runs one job to its end and fails the test on a timeout or on any abort reason; it
        /// returns the same job so callers can cast it and read results.
        /// </summary>
        private Job Run(Job job)
        {
            ManualResetEvent finished = new ManualResetEvent(false);
            // Subscribed before AddJob and ExecuteJobs, so a job that finishes at once still sets
            // the event.
            job.Finished += (channel, j) => finished.Set();
            _SmartCom.AddJob(job);
            _SmartCom.ExecuteJobs();
            Assert.True(finished.WaitOne(Wait), job + " did not finish");
            Assert.Equal(Job.JobAbortReason.JobNotAborted, job.AbortReason);
            return job;
        }

        /// <summary>
        /// USB goes to the SETUP frame at once; the phone line (TAPI) first runs the AT dialogue.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Connect_ReachesConnectedState(bool phoneLine)
        {
            // Set for both cases, but only the phone-line branch reads it; the modem name maps to
            // _Pd's port, so the dialled call reaches the same _Pd.
            Environment.SetEnvironmentVariable("TAPI_STUB_LINES", "Modem 1,127.0.0.1:" + _Pd.Port);
            // The cast gives both branches of the conditional the common type ConfigBase.
            _SmartCom.Connect(phoneLine ? (ConfigBase)new ConfigPCC { ModemName = "Modem 1", PhoneNumber = "0123" } : new ConfigUsb());
            WaitFor(() => _SmartCom.ConnectionState == ConnectionEventTypes.Connected);

            Assert.True(_Pd.Connected);
            _SmartCom.Disconnect();
            WaitFor(() => _SmartCom.ConnectionState == ConnectionEventTypes.Disconnected);
            // SmartCom's Disconnected state alone is not enough; the test also waits until _Pd
            // sees the session closed.
            WaitFor(() => !_Pd.Connected);
        }

        [Fact]
        public void TapiThread_TwoWritesBeforeTheWorkerSends_SendsBoth()
        {
            // Port 0 lets the system pick a free port; the test itself plays the far end of the
            // modem line here.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("TAPI_STUB_LINES", "Modem 2,127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            TapiThread tapi = TapiThread.Instance("Modem 2", "0123");
            ConnectionState state = ConnectionState.Disconnected;
            ConnectionStateChangedDelegate onState = (sender, e) => state = e.State;
            tapi.ConnectionStateChanged += onState;
            // Communication starts the worker, and MakeCallEvent then starts the call, which the
            // state handler reports as Connected.
            tapi.Communication();
            tapi.MakeCallEvent.Set();
            WaitFor(() => state == ConnectionState.Connected);
            byte[] got = new byte[4];
            // Blocks until the TapiThread opens its TCP connection to the listener.
            using (TcpClient line = listener.AcceptTcpClient())
            {
                // Two assignments before TransmitEvent is set; the final assertion expects 1, 2,
                // 3, 4, so the second assignment must not replace the first pending bytes.
                tapi.BytesToTransmit = new byte[] { 1, 2 };
                tapi.BytesToTransmit = new byte[] { 3, 4 };
                tapi.TransmitEvent.Set();
                // With a 5000 ms timeout a byte that never comes makes Read throw instead of
                // hanging the test.
                line.ReceiveTimeout = 5000;
                // Read may return fewer bytes than asked; the loop keeps reading until all 4
                // arrive or Read returns 0. For example, reads of 2 and then 2 bytes end it with n
                // = 4.
                for (int n = 0, r = 1; n < 4 && r > 0; n += r)
                {
                    r = line.GetStream().Read(got, n, 4 - n);
                }
                tapi.HangupEvent.Set();
                WaitFor(() => state == ConnectionState.Disconnected);
            }
            // Detached so the handler no longer writes to this test's local after it returns.
            tapi.ConnectionStateChanged -= onState;
            listener.Stop();
            // Checked after cleanup, so a failing comparison still leaves the listener stopped and
            // the line hung up.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, got);
        }

        [Fact]
        public void RemoteControl_Ati0_ReturnsFirmwareVersion()
        {
            string reply = null;
            ManualResetEvent received = new ManualResetEvent(false);
            RemoteTextReceivedHandler onText = text =>
            {
                // Texts shorter than 11 characters, such as a 4-character echo of ATI0, are
                // skipped; reply == null keeps only the first long text.
                if (text.Length >= 11 && reply == null)
                {
                    reply = text;
                    received.Set();
                }
            };

            Assert.True(RemoteControl.Open(new ConfigUsb()));
            // Subscribed after Open and before WriteLine, so the reply cannot arrive unobserved.
            RemoteControl.TextReceived += onText;
            RemoteControl.WriteLine("ATI0");
            bool answered = received.WaitOne(Wait);
            // Detached before Close so this test's handler is gone from the static event.
            RemoteControl.TextReceived -= onText;
            RemoteControl.Close();

            Assert.True(answered);
            Assert.Equal(Version, reply);
        }

        /// <summary>
        /// Downloads an Elolegic configuration of device V3 to the programmer, its login master
        /// (MasterA, LEGIC prime) lying on the programmer's reader.
        /// </summary>
        private FileActuatorElolegicConfig Download(string keyplan, string name, uint loginMaster, Action<FileActuatorElolegicConfig> fill)
        {
            // The 3 comes back as header.ActuatorVersion in
            // ProgrammerController_ListsKeyPlanContent.
            FileActuatorElolegicConfig config = new FileActuatorElolegicConfig(DeviceId.BoxLock_ULine_V3, 3);
            config.FullFileName = new ActuatorName(name);
            config.Keyplan = keyplan;
            config.LoginMaster = new Media(Media.MediaTypes.MasterA, new Uid(loginMaster), Media.MediaTechnology.LegicPrime);
            // Each caller adds its own entries here before the download.
            fill(config);
            // Puts a medium with the login master's type, technology and UID on _Pd's reader
            // before connecting.
            _Pd.PutMedium((byte)Media.MediaTypes.MasterA, (byte)Media.MediaTechnology.LegicPrime, config.LoginMaster.UID.Value);
            Connect();

            JobFileDownloadSeveral download = new JobFileDownloadSeveral();
            download.Files.Add(config);
            download.MasterRequired += (args, sender) => { };
            Run(download);
            return config;
        }

        /// <summary>
        /// Uploads the Elolegic configuration of that name back from the programmer.
        /// </summary>
        private JobFileUpload Upload(string keyplan, string name)
        {
            // Keyplan, LogicalName and Type together select which file the programmer sends back.
            JobFileUpload upload = new JobFileUpload();
            upload.Keyplan = keyplan;
            upload.LogicalName = new ActuatorName(name);
            upload.Type = FileType.FT_FILETYPE_ACT_ELO_CONFIG;
            Run(upload);
            return upload;
        }

        [Fact]
        public void DownloadedFile_UploadsBackEqual_AndKabafileReadsIt()
        {
            FileActuatorElolegicConfig config = Download("KP1", "DOOR 1", 0x11223344u, c =>
            {
                c.UserAuthorisationList.Add(new KeyEntry(new Uid(0xA1B2C3D4u), 1, 2, true, false));
                // 40 masters with UIDs 0x0BADF000 to 0x0BADF027, compared in order after the
                // upload.
                for (uint i = 0; i < 40; i++)
                {
                    c.Masters.Add(new KeyEntry(new Uid(0x0BADF000u + i), 0, 0));
                }
            });
            // The bytes _Pd stored, read directly from it, are the reference for the uploaded
            // bytes.
            byte[] stored = _Pd.GetFile("KP1", (byte)FileType.FT_FILETYPE_ACT_ELO_CONFIG, "DOOR 1");
            Assert.NotNull(stored);

            JobFileUpload upload = Upload("KP1", "DOOR 1");

            Assert.Equal(stored, upload.BinaryFileData);
            FileActuatorElolegicConfig uploaded = Assert.IsType<FileActuatorElolegicConfig>(upload.File);
            Assert.Equal("DOOR 1", uploaded.FullFileName.ToString());
            Assert.Equal(DeviceId.BoxLock_ULine_V3, uploaded.DeviceId);
            Assert.Equal(0x11223344u, uploaded.LoginMaster.UID.PrimeValue);
            Assert.Equal(0xA1B2C3D4u, uploaded.UserAuthorisationList.Cast<KeyEntry>().Single().UID.PrimeValue);
            // Compares the master UIDs in order, so both the count and the order must survive the
            // round trip.
            Assert.Equal(config.Masters.Cast<KeyEntry>().Select(k => k.UID.PrimeValue), uploaded.Masters.Cast<KeyEntry>().Select(k => k.UID.PrimeValue));
        }

        /// <summary>
        /// A file of 64 KB or more is read whole, its size not cut to 16 bits.
        /// </summary>
        [Fact]
        public void FileOf64KbOrMore_UploadsBackWhole()
        {
            Download("KP3", "HALL 9", 0x01020304u, c =>
            {
                // 6000 user entries plus 6000 masters make the file large enough for the check
                // below that it reaches 0x10000 bytes.
                for (uint i = 0; i < 6000; i++)
                {
                    c.UserAuthorisationList.Add(new KeyEntry(new Uid(0xA0000000u + i), 1, 2, true, false));
                    c.Masters.Add(new KeyEntry(new Uid(0x0B000000u + i), 0, 0));
                }
            });
            byte[] stored = _Pd.GetFile("KP3", (byte)FileType.FT_FILETYPE_ACT_ELO_CONFIG, "HALL 9");
            // The message shows the actual length if the file stays under 64 KB.
            Assert.True(stored.Length >= 0x10000, stored.Length.ToString());

            JobFileUpload upload = Upload("KP3", "HALL 9");

            Assert.Equal(stored, upload.BinaryFileData);
        }

        /// <summary>
        /// Uploading a file the programmer does not hold ends the job Aborted, and a second run of
        /// the same job reports its end again.
        /// </summary>
        [Fact]
        public void UploadOfMissingFile_EndsAborted_AlsoWhenRunAgain()
        {
            Connect();
            JobFileUpload upload = new JobFileUpload();
            upload.Keyplan = "KEYPLAN";
            upload.LogicalName = new ActuatorName("NO DOOR");
            upload.Type = FileType.FT_FILETYPE_ACT_ELO_CONFIG;
            ManualResetEvent finished = new ManualResetEvent(false);
            // Subscribed once outside the loop, so both runs signal the same event.
            upload.Finished += (channel, j) => finished.Set();

            // The same job object is added and executed twice.
            for (int run = 1; run <= 2; run++)
            {
                // Reset so the second run waits for its own Finished and not for the first run's
                // signal.
                finished.Reset();
                _SmartCom.AddJob(upload);
                _SmartCom.ExecuteJobs();
                Assert.True(finished.WaitOne(Wait), "run " + run + " did not finish");
                Assert.Equal(Job.JobState.Aborted, upload.State);
                Assert.Equal(Job.JobAbortReason.RemoteDataNotFound, upload.AbortReason);
            }
        }

        [Fact]
        public void ProgrammerController_CreatesAndListsKeyPlans()
        {
            SmartComProgrammerController controller = SmartComProgrammerController.Instance;
            // Call passes a handler in and blocks until the controller raises it with its result.
            KeyPlanCreatedEventArgs created = Call<KeyPlanCreatedEventArgs>(h => controller.CreateKeyPlan(new CreateKeyPlanContext { KeyPlanName = "SITE A" }, h));
            KeyPlansLoadedEventArgs loaded = Call<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h));
            // Creating the same name a second time must not succeed.
            KeyPlanCreatedEventArgs again = Call<KeyPlanCreatedEventArgs>(h => controller.CreateKeyPlan(new CreateKeyPlanContext { KeyPlanName = "SITE A" }, h));

            Assert.True(created.GeneralResult == ExecutionResult.Success, created.GeneralResult + ": " + created.Message);
            // Exact and ordered: besides SITE A, only the key plan named KEYPLAN may be listed.
            Assert.Equal(new[] { "KEYPLAN", "SITE A" }, loaded.KeyPlans.Select(k => k.Name));
            Assert.NotEqual(ExecutionResult.Success, again.GeneralResult);
        }

        [Fact]
        public void ProgrammerController_ListsKeyPlanContent()
        {
            // An empty fill downloads a configuration with only its login master.
            FileActuatorElolegicConfig config = Download("KP2", "GATE 7", 0x55667788u, c => { });

            KeyPlanContentLoadedEventArgs loaded = Call<KeyPlanContentLoadedEventArgs>(h => SmartComProgrammerController.Instance.LoadKeyPlanContent(
                new LoadKeyPlanContentContext { KeyPlan = new ProgrammerKeyPlan { Name = "KP2" }, FileKind = ProgrammerFileKind.ActuatorConfigurationFile }, h));

            ProgrammerFileHeader header = Assert.Single(loaded.LoadedFileHeaders);
            Assert.Equal("GATE 7", header.Name);
            Assert.Equal((ushort)DeviceId.BoxLock_ULine_V3, header.DeviceId);
            Assert.Equal(3, header.ActuatorVersion);
            // The header's master UID must equal a UID built from the login master's UidString.
            Assert.Equal(new UID(config.LoginMaster.UidString), header.ProgrammingMasterUid);
            // FileSize must match the byte length _Pd actually stores.
            Assert.Equal((ulong)_Pd.GetFile("KP2", (byte)FileType.FT_FILETYPE_ACT_ELO_CONFIG, "GATE 7").Length, header.FileSize);
        }

        [Fact]
        public void ProgrammerController_SavedSettingsReadBack()
        {
            SmartComProgrammerController controller = SmartComProgrammerController.Instance;
            ProgrammerSettings settings = new ProgrammerSettings { ProgrammerName = "DESK 2", DisplayContrast = DisplayContrast.Level2,
                TimeZone = new TimeZoneData { BaseUtcOffset = -60, DaylightSavingTimeType = DaylightSavingTimeType.None } };
            ProgrammerSettingsSavedEventArgs saved = Call<ProgrammerSettingsSavedEventArgs>(h => controller.SaveProgrammerSettings(new SaveProgrammerSettingsContext { Settings = settings }, h));
            // Loaded after the save, so the values read back are the ones just written.
            ProgrammerSettingsLoadedEventArgs loaded = Call<ProgrammerSettingsLoadedEventArgs>(h => controller.LoadProgrammerSettings(new ContextBase(), h));

            Assert.Equal(ExecutionResult.Success, saved.GeneralResult);
            Assert.Equal(ExecutionResult.Success, loaded.GeneralResult);
            Assert.Equal("DESK 2", loaded.Settings.ProgrammerName);
            Assert.Equal(DisplayContrast.Level2, loaded.Settings.DisplayContrast);
            Assert.Equal(-60, loaded.Settings.TimeZone.BaseUtcOffset);
        }

        [Fact]
        public void ProgrammerController_LoadsInfoWithFirmwareVersion()
        {
            ProgrammerInfoLoadedEventArgs loaded = Call<ProgrammerInfoLoadedEventArgs>(h => SmartComProgrammerController.Instance.LoadProgrammerInfo(new ContextBase(), h));

            Assert.Equal(ExecutionResult.Success, loaded.GeneralResult);
            Assert.Equal(Version, loaded.Info.FirmwareVersion);
        }

        /// <summary>
        /// Each task dials, runs and hangs up; the second call must find the line and the data link free again.
        /// </summary>
        [Fact]
        public void ProgrammerController_RunsTwoTasksOverModemLine()
        {
            Environment.SetEnvironmentVariable("TAPI_STUB_LINES", "Modem 1,127.0.0.1:" + _Pd.Port);
            TaskRunner runner = SmartComProgrammerController.Instance.TaskRunner;
            // The TaskRunner belongs to the shared controller instance, so the finally block puts
            // ConfigUsb back for later tests.
            runner.Configuration = new ConfigPCC { ModemName = "Modem 1", PhoneNumber = "0123" };
            try
            {
                KeyPlansLoadedEventArgs first = Call<KeyPlansLoadedEventArgs>(h => SmartComProgrammerController.Instance.LoadKeyPlans(new ContextBase(), h));
                // Passes only if the first task hung up and freed both the line and the data link.
                KeyPlansLoadedEventArgs second = Call<KeyPlansLoadedEventArgs>(h => SmartComProgrammerController.Instance.LoadKeyPlans(new ContextBase(), h));

                Assert.Equal(ExecutionResult.Success, first.GeneralResult);
                Assert.True(second.GeneralResult == ExecutionResult.Success, second.GeneralResult + ": " + second.Message);
            }
            finally
            {
                runner.Configuration = new ConfigUsb();
            }
        }

        /// <summary>
        /// Blocks until the controller raises the handler, then returns the event arguments; a
        /// timeout fails the assertion rather than returning null.
        /// </summary>
        private static T Call<T>(Action<EventHandler<T>> call) where T : EventArgs
        {
            T result = null;
            ManualResetEvent executed = new ManualResetEvent(false);
            call((sender, args) => { result = args; executed.Set(); });
            Assert.True(executed.WaitOne(Wait));
            return result;
        }

        [Fact]
        public void CorruptedFrames_AreRefusedAndResent()
        {
            Connect();
            // the PD refuses the PC's next signal, then sends its answer with a broken CRC
            _Pd.RefuseNextFrames = 1;
            _Pd.CorruptNextFrames = 1;

            // Run fails the test on any abort, so the refused and corrupted frames must be
            // recovered within the job.
            JobFileGetCfTimestamp job = (JobFileGetCfTimestamp)Run(new JobFileGetCfTimestamp());

            Assert.Equal(1u, job.Timestamp);
            // The corrupted answer must have been resent once, and the refused signal counted
            // once.
            Assert.Equal(1, _Pd.ResentFramesReceived);
            Assert.Equal(1, _Pd.RefusedFrames);
        }

        [Fact]
        public void FirmwareUpdate_RunsToUpdateSuccessful()
        {
            byte[] image = new byte[3000];
            // A fixed seed of 7 makes the 3000 image bytes the same on every run.
            new Random(7).NextBytes(image);
            // The new version text is written at offset 100 of the image; after the update, _Pd is
            // expected to report it.
            Encoding.ASCII.GetBytes("KEF_01.30SA").CopyTo(image, 100);
            // A new GUID per run gives each run its own temporary file name.
            string file = Path.Combine(Path.GetTempPath(), "pd1364_" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(file, image);

            UpdateStatusCode? result = null;
            ManualResetEvent finished = new ManualResetEvent(false);
            // Nullable, so a missing UpdateFinished shows as null rather than as a status code.
            UpdateFinishedHandler onFinished = cause => { result = cause; finished.Set(); };
            UpdateProgressHandler onProgress = percent => { };
            PdFirmwareUpdate update = PdFirmwareUpdate.GetInstance();
            update.UpdateFinished += onFinished;
            update.UpdateProgress += onProgress;
            try
            {
                update.Start(file, new ConfigUsb());
                // The update gets 40 seconds, twice Wait.
                Assert.True(finished.WaitOne(TimeSpan.FromSeconds(40)));
            }
            finally
            {
                // Handlers are detached and the file is deleted even when the wait fails.
                update.UpdateFinished -= onFinished;
                update.UpdateProgress -= onProgress;
                File.Delete(file);
            }

            Assert.Equal(UpdateStatusCode.UpdateSuccessful, result);
            Assert.Equal("KEF_01.30SA", _Pd.FirmwareVersion);
            // Only the first image.Length bytes of _Pd's firmware are compared with the image.
            Assert.Equal(image, _Pd.Firmware.Take(image.Length));
        }
    }
}

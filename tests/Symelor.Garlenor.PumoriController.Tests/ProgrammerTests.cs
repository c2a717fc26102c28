/*
 * Drives the programmer controller, device manager and jobs end to end against an in-process
 * Pd1460Device, which the FTDI driver reaches through a device list taken from an environment
 * variable. Each test gets a fresh Pd1460Device and a fresh connection: the constructor publishes
 * the device and connects, and Dispose disconnects and clears the variable. The manager and
 * controller are singletons, so every state a test changes must be undone before the next
 * constructor runs. The controller reports results through callbacks and events on other threads.
 * Run, RunJob and WaitForState turn these into blocking calls that fail once Timeout runs out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Pd1460StandIn;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.PumoriController.Controller;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Garlenor.PumoriController.Driver;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.FirmwareUpdate;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks;
using Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware;
using Symelor.Garlenor.PumoriController.Tasks.Analyzing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Xunit;

namespace Symelor.Garlenor.PumoriController.Tests
{
    /// <summary>
    /// Runs the programmer jobs as the plug-ins start them, over the FTD2XX.dll stand-in
    /// (stubs/ftd2xx) to the PD1460 stand-in (stubs/pd1460). The controller, the device manager
    /// and the communication are singletons, so all tests are in this one class.
    /// </summary>
    public class ProgrammerTests : IDisposable
    {
        /// <summary>
        /// Milliseconds that every wait allows before the test fails.
        /// </summary>
        private const int Timeout = 20000;
        /// <summary>
        /// A new device per test instance, so file system, clock, PIN and actuator state never
        /// carry over between tests.
        /// </summary>
        private readonly Pd1460Device Programmer = new Pd1460Device();
        private readonly IDevice Device;

        public ProgrammerTests()
        {
            // This must be set before the lookup below, which reads it. The third field reappears
            // as the device serial number, as the AutoConnect check shows.
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES",
                $"0403,D7FC,PD{Programmer.Port},Programmer 1460,{Programmer.Port}");
            // Single throws when the lookup finds no device or more than one, so a bad device list
            // fails in the constructor.
            Device = new FtdiDeviceManager(Pd1460DeviceManager.VendorProductId, ProgrammerDriver.FtdiSettings).Lookup().Single();
            Assert.Equal(ConnectionState.Connected, ConnectTo(Device));
        }

        public void Dispose()
        {
            // A test may have left the programmer disconnected, and waiting for a Disconnected
            // event that never comes would time out. The wait otherwise keeps the next test's
            // connect from racing this disconnect.
            if (Pd1460DeviceManager.Instance.IsProgrammerConnected)
            {
                WaitForState(ConnectionState.Disconnected, () => Pd1460DeviceManager.Instance.Disconnect());
            }
            Programmer.Dispose();
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", null);
        }

        private static ConnectionState ConnectTo(IDevice device)
        {
            return WaitForState(ConnectionState.Connected, () => Pd1460DeviceManager.Instance.Connect(device));
        }

        /// <summary>
        /// Runs the action and returns the state reached: the one awaited, or Disconnected.
        /// </summary>
        private static ConnectionState WaitForState(ConnectionState awaited, Action action)
        {
            // The start value is never returned: either the handler overwrites it, or the
            // timed-out assert throws.
            var reached = ConnectionState.Connecting;
            var done = new ManualResetEventSlim();
            EventHandler<ConnectionStateEventArgs> handler = (s, e) =>
            {
                // Disconnected also ends the wait, so a failed connect returns at once instead of
                // running into the timeout.
                if (e.ConnectionState == awaited || e.ConnectionState == ConnectionState.Disconnected)
                {
                    reached = e.ConnectionState;
                    done.Set();
                }
            };
            // The handler is attached before the action runs, so an event raised during the action
            // itself is still caught.
            Pd1460DeviceManager.Instance.ConnectionStateChanged += handler;
            try
            {
                action();
                Assert.True(done.Wait(Timeout), "no " + awaited);
                return reached;
            }
            finally
            {
                // The manager is a singleton, so a handler left attached would keep firing in
                // later tests.
                Pd1460DeviceManager.Instance.ConnectionStateChanged -= handler;
            }
        }

        /// <summary>
        /// Hands start a handler and blocks until it is called. The result is the event args of the
        /// call that released the wait. The handler is not detached, which is harmless here because
        /// each call site makes a new request or job.
        /// </summary>
        private static T Run<T>(Action<EventHandler<T>> start) where T : EventArgs
        {
            T result = null;
            var done = new ManualResetEventSlim();
            start((s, e) => { result = e; done.Set(); });
            Assert.True(done.Wait(Timeout), typeof(T).Name + " not raised");
            return result;
        }

        private static CommandResult RunJob(Job job)
        {
            var result = Run<JobExecutedEventArgs>(handler =>
            {
                // The Executed event is forwarded to the handler Run made. It is attached before
                // Execute, so a job that finishes early still reports.
                job.Executed += (s, e) => handler(s, e);
                job.Execute();
            });
            return result.Result;
        }

        [Fact]
        public void ConnectInitializesTheProgrammer()
        {
            Assert.True(Pd1460DeviceManager.Instance.IsProgrammerConnected);
            Assert.Same(Device, Pd1460DeviceManager.Instance.ConnectedDevice);
            // Initialization locks the programmer's user interface; disconnecting unlocks it.
            Assert.True(Programmer.IsUserInterfaceLocked);
            WaitForState(ConnectionState.Disconnected, () => Pd1460DeviceManager.Instance.Disconnect());
            // The unlock is checked by polling, because the device sees it some time after the
            // disconnect event.
            Assert.True(SpinWait.SpinUntil(() => !Programmer.IsUserInterfaceLocked, Timeout));

            // The plug-ins let the manager find the one plugged programmer and connect to it.
            try
            {
                // Turning AutoConnect on starts the connect by itself, so the property set is the
                // action that WaitForState waits on.
                Assert.Equal(ConnectionState.Connected, WaitForState(ConnectionState.Connected, () => Pd1460DeviceManager.Instance.AutoConnect = true));
                // The serial number matches the device list entry, which shows the manager picked
                // the published programmer.
                Assert.Equal("PD" + Programmer.Port, ((FtdiDevice)Pd1460DeviceManager.Instance.ConnectedDevice).SerialNumber);
            }
            finally
            {
                // This is reset in finally so the singleton does not reconnect on its own during
                // later tests.
                Pd1460DeviceManager.Instance.AutoConnect = false;
            }
        }

        [Fact]
        public void ProgrammerInfoAndClockReadBackWhatWasSet()
        {
            // The used size is measured before the file is added, so the reported size must grow
            // by exactly the 1000 bytes written.
            ulong used = Programmer.FileSystem.UsedSize;
            Programmer.FileSystem.CreateFile("/KEYPLAN/NOTE.TXT", new byte[1000]);
            // A null context is passed here, and the load still has to succeed.
            var info = Run<ProgrammerInfoLoadedEventArgs>(h => PumoriProgrammerController.Instance.LoadProgrammerInfo(null, h));
            Assert.Equal(ExecutionResult.Successful, info.GeneralResult);
            Assert.Equal(Programmer.FirmwareVersion, info.Info.FirmwareVersion);
            Assert.Equal(Programmer.FirmwareChecksum, info.Info.FirmwareChecksum);
            Assert.Equal(used + 1000, info.Info.UsedMemorySize);

            var time = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var saved = Run<ProgrammerClockSavedEventArgs>(h => PumoriProgrammerController.Instance.SaveProgrammerClock(new SaveClockContext { UtcDateTime = time }, h));
            Assert.Equal(ExecutionResult.Successful, saved.GeneralResult);
            var clock = Run<ProgrammerClockLoadedEventArgs>(h => PumoriProgrammerController.Instance.LoadProgrammerClock(new ContextBase(), h));
            Assert.Equal(ExecutionResult.Successful, clock.GeneralResult);
            // The programmer clock keeps running between save and load, so up to five seconds past
            // the saved time are accepted.
            Assert.InRange((clock.CurrentUtcDateTime - time).TotalSeconds, 0, 5);
        }

        [Fact]
        public void SettingsReadBackWhatWasSaved()
        {
            var settings = new ProgrammerSettings
            {
                ProgrammerName = "Site 3",
                DisplayContrast = DisplayContrast.Level1,
                Volume = Volume.Level5,
                KeyClick = true,
                PowerOffTimeout = 300,
                TimeZone = new TimeZoneData
                {
                    Id = 7,
                    BaseUtcOffset = 60,
                    DaylightSavingTimeType = DaylightSavingTimeType.Rule,
                    DaylightSavingTimeOffset = 60,
                    DaylightSavingTimeRuleStart = new DaylightSavingTimeRule(3, 5, DayOfWeek.Sunday, 2),
                    DaylightSavingTimeRuleEnd = new DaylightSavingTimeRule(10, 5, DayOfWeek.Sunday, 3)
                }
            };
            var saved = Run<ProgrammerSettingsSavedEventArgs>(h => PumoriProgrammerController.Instance.SaveProgrammerSettings(new SaveProgrammerSettingsContext { Settings = settings }, h));
            Assert.Equal(ExecutionResult.Successful, saved.GeneralResult);

            var loaded = Run<ProgrammerSettingsLoadedEventArgs>(h => PumoriProgrammerController.Instance.LoadProgrammerSettings(new ContextBase(), h));
            Assert.Equal(ExecutionResult.Successful, loaded.GeneralResult);
            var read = loaded.Settings;
            // The expected values are boxed with the read types (uint, short, byte), because the
            // boxed values are compared with Equals, and a boxed int never equals a boxed short.
            Assert.Equal(new object[] { "Site 3", DisplayContrast.Level1, Volume.Level5, true, 300u },
                new object[] { read.ProgrammerName, read.DisplayContrast, read.Volume, read.KeyClick, read.PowerOffTimeout });
            // Only the end rule is compared. It differs from the start rule in month and hour, so
            // a swap of the two rules would show.
            Assert.Equal(new object[] { 7u, (short)60, DaylightSavingTimeType.Rule, (short)60, (byte)10, (byte)5, DayOfWeek.Sunday, (byte)3 },
                new object[] { read.TimeZone.Id, read.TimeZone.BaseUtcOffset, read.TimeZone.DaylightSavingTimeType, read.TimeZone.DaylightSavingTimeOffset, read.TimeZone.DaylightSavingTimeRuleEnd.Month,
                    read.TimeZone.DaylightSavingTimeRuleEnd.Week, read.TimeZone.DaylightSavingTimeRuleEnd.DayOfWeek, read.TimeZone.DaylightSavingTimeRuleEnd.Hour });

            // The clock task reads the active zone, daylight saving offset included.
            var clockTask = new Tasks.Programmer.GetProgrammerClockTask();
            // The task runs as a bare Job, without the controller, and its properties are read
            // after completion.
            Assert.Equal(CommandResult.Successful, RunJob(new Job(clockTask)));
            Assert.Equal(new object[] { DaylightSavingTimeType.Rule, (short)60 },
                new object[] { clockTask.TimeZone.DaylightSavingTimeType, clockTask.TimeZone.DaylightSavingTimeOffset });
        }

        [Fact]
        public void FormatMemoryEmptiesTheDrive()
        {
            var controller = PumoriProgrammerController.Instance;
            // This file sits in the default key plan and must be gone after the format.
            Programmer.FileSystem.CreateFile("/KEYPLAN/0000/0001.BMC", new byte[10]);
            // The key plan list is loaded first, so that the create below succeeds and the
            // controller knows at least one list from before the format.
            Assert.Equal(ExecutionResult.Successful, Run<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h)).GeneralResult);
            Assert.Equal(ExecutionResult.Successful, Run<KeyPlanCreatedEventArgs>(h => controller.CreateKeyPlan(new CreateKeyPlanContext { KeyPlanName = "Plan 42" }, h)).GeneralResult);
            var formatted = Run<MemoryFormattedEventArgs>(h => controller.FormatMemory(new ContextBase(), h));
            Assert.Equal(ExecutionResult.Successful, formatted.GeneralResult);
            // Only the default key plan is left.
            Assert.Equal(new[] { "KEYPLAN" }, Programmer.FileSystem.Root.Children.Select(c => c.Name));
            // The default key plan directory holds only STAT and INFO.KPI, so the .BMC file
            // written earlier is gone.
            Assert.Equal(new[] { "STAT", "INFO.KPI" }, Programmer.FileSystem.Resolve("/KEYPLAN/0000").Children.Select(c => c.Name));
            // The key plans known before the format are read anew before one is created.
            Assert.Equal(CreateKeyPlanResult.KeyPlanNotLoaded, Run<KeyPlanCreatedEventArgs>(h => controller.CreateKeyPlan(new CreateKeyPlanContext { KeyPlanName = "Plan 42" }, h)).SpecificResult);
        }

        [Fact]
        public void KeyPlanCreatedIsListedAndDeleted()
        {
            var controller = PumoriProgrammerController.Instance;
            // The list is loaded before the create, because without it the create answers
            // KeyPlanNotLoaded, as the format test shows.
            Assert.Equal(ExecutionResult.Successful, Run<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h)).GeneralResult);

            var created = Run<KeyPlanCreatedEventArgs>(h => controller.CreateKeyPlan(new CreateKeyPlanContext { KeyPlanName = "Plan 42", Spc = 1234 }, h));
            Assert.Equal(ExecutionResult.Successful, created.GeneralResult);
            var listed = Run<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h));
            // Single fails if the name is listed twice, so the create must not have run twice.
            var plan = listed.KeyPlans.Single(p => p.Name == "Plan 42");
            Assert.Equal(1234u, plan.Spc);
            // The default key plan 0000 is the programmer's own, so the created one gets another id.
            Assert.NotEqual(0, plan.KeyPlanId);
            // Loading the content of the new plan must succeed even while it holds no files.
            Assert.Equal(ExecutionResult.Successful, Run<KeyPlanContentLoadedEventArgs>(h => controller.LoadKeyPlanContent(
                new LoadKeyPlanContentContext { KeyPlan = plan, FileKind = ProgrammerFileKind.ActuatorConfiguration }, h)).GeneralResult);

            var deleted = Run<KeyPlanDeletedEventArgs>(h => controller.DeleteKeyPlan(new DeleteKeyPlanContext { KeyPlan = plan }, h));
            Assert.Equal(ExecutionResult.Successful, deleted.GeneralResult);
            listed = Run<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h));
            // A second load, not the first list, shows the deletion, because the list is read
            // again from the programmer.
            Assert.DoesNotContain(listed.KeyPlans, p => p.Name == "Plan 42");
        }

        [Fact]
        public void ElementCountSkipsAnotherFileOverviewConfirmation()
        {
            // The file overview service hands each of its frames to every command it runs; a key
            // plan list confirmation (0x01) comes before the configurations count (0x05) of 3.
            var assembly = typeof(PumoriProgrammerController).Assembly;
            // The command, frame and event args types are internal, with non-public constructors,
            // so they are built and driven by reflection.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The constructor takes a single ushort, given here as 0.
            var command = Activator.CreateInstance(assembly.GetType("Symelor.Garlenor.PumoriController.Services.FileOverview.Commands.GetNumberOfElementsCommand"),
                flags, null, new object[] { (ushort)0 }, null);
            // The frames arrive in this order. If the first frame were taken as the count, the
            // result would be 1, not 3.
            foreach (var payload in new[] { new byte[] { 0x01, 0x00, 0x00, 0x01 }, new byte[] { 0x05, 0x00, 0x00, 0x03 } })
            {
                var frame = Activator.CreateInstance(assembly.GetType("Symelor.Garlenor.PumoriController.Communication.Frame"), flags, null, new object[] { (byte)0x15, payload }, null);
                var args = Activator.CreateInstance(assembly.GetType("Symelor.Garlenor.PumoriController.EventArguments.CommandFrameReceivedEventArgs"), flags, null, new[] { frame }, null);
                // A null sender is enough, since only the event args are read.
                command.GetType().GetMethod("OnCommandFrameReceived", flags).Invoke(command, new[] { null, args });
            }
            // The count property is public, so GetProperty needs no binding flags.
            Assert.Equal((ushort)3, command.GetType().GetProperty("NumberOfActuatorFiles").GetValue(command));
        }

        /// <summary>
        /// Downloads the file into the programmer's default key plan 0000, which the job writes anew.
        /// </summary>
        private static FilesDownloadedEventArgs DownloadIntoDefaultKeyPlan(ActuatorFile file)
        {
            var controller = PumoriProgrammerController.Instance;
            // Deleting all key plans leaves only the default plan 0000, so the download always
            // lands in the same, empty plan.
            Assert.Equal(ExecutionResult.Successful, Run<AllKeyPlansDeletedEventArgs>(h => controller.DeleteAllKeyPlans(new ContextBase(), h)).GeneralResult);
            // The list is reloaded after the delete, so the controller does not keep plans that no
            // longer exist.
            Assert.Equal(ExecutionResult.Successful, Run<KeyPlansLoadedEventArgs>(h => controller.LoadKeyPlans(new ContextBase(), h)).GeneralResult);
            var downloaded = Run<FilesDownloadedEventArgs>(h => controller.DownloadFiles(
                new DownloadFilesContext { ProgrammerFiles = new List<ActuatorFile> { file }, Spc = 77 }, h));
            Assert.Equal(ExecutionResult.Successful, downloaded.GeneralResult);
            return downloaded;
        }

        [Fact]
        public void FileDownloadedUploadsBackEqual()
        {
            var controller = PumoriProgrammerController.Instance;
            var file = new ActuatorFile();
            file.Header.Name = "Door 1";
            file.Header.KeyPlanName = "Plan 7";
            file.Header.Guid = new Guid("0F8FAD5B-D9CB-469F-A165-70867728950E");
            file.Header.SerialNumber = 4711;
            file.Header.Spc = 77;

            var downloaded = DownloadIntoDefaultKeyPlan(file);
            // The plug-ins upload what the key plan's content lists.
            var content = Run<KeyPlanContentLoadedEventArgs>(h => controller.LoadKeyPlanContent(
                new LoadKeyPlanContentContext { KeyPlan = downloaded.ParentProgrammerKeyPlan, FileKind = ProgrammerFileKind.ActuatorConfiguration }, h));
            Assert.Equal(ExecutionResult.Successful, content.GeneralResult);
            var header = content.LoadedFileHeaders.Single();
            // The uploaded file name is the one the download reported, and the name, serial number
            // and GUID come back from the header.
            Assert.Equal(new object[] { downloaded.DownloadedProgrammerFiles.Single().FileName, "Door 1", 4711u, file.Header.Guid },
                new object[] { header.FileName, header.Name, header.SerialNumber, header.Guid });

            var uploaded = Run<FilesUploadedEventArgs>(h => controller.UploadFiles(
                new UploadFilesContext { ProgrammerFiles = new List<ProgrammerFileHeader> { header } }, h));
            Assert.Equal(ExecutionResult.Successful, uploaded.GeneralResult);
            var back = uploaded.UploadedFiles.Single().UploadedActuatorConfigurationFile;
            // The serialized bytes are compared, so every field, not only the header values set
            // above, must survive the download and upload.
            Assert.Equal(FileHandler.SymelorFileHandler.Serialize(file), FileHandler.SymelorFileHandler.Serialize(back));
            Assert.Equal("Door 1", back.Header.Name);
        }

        [Fact]
        public void ActuatorInfoShowsTheClockSetFromTheProgrammer()
        {
            var controller = PumoriProgrammerController.Instance;
            var before = Run<ActuatorInfoLoadedEventArgs>(h => controller.LoadActuatorInfo(new ContextBase(), h));
            Assert.Equal(ExecutionResult.Successful, before.GeneralResult);
            // A new actuator reports its identity and a clock that is not running yet.
            Assert.Equal(new object[] { Programmer.Actuator.DeviceId, Programmer.Actuator.SerialNumber, Programmer.Actuator.FirmwareVersion, false },
                new object[] { before.Info.DeviceId, before.Info.SerialNumber, before.Info.FirmwareVersion, before.Info.IsClockRunning });

            // The programmer clock is set in seconds. SaveActuatorClock then copies it to the
            // actuator.
            Programmer.Clock = 800000000;
            Assert.Equal(ExecutionResult.Successful, Run<ActuatorClockSavedEventArgs>(h => controller.SaveActuatorClock(new ContextBase(), h)).GeneralResult);
            var after = Run<ActuatorInfoLoadedEventArgs>(h => controller.LoadActuatorInfo(new ContextBase(), h));
            Assert.True(after.Info.IsClockRunning);
            // Both clocks keep running, so the actuator time must lie between the value set and
            // the programmer time read in the same info.
            Assert.InRange(after.Info.CurrentActuatorClock.TotalSeconds, 800000000u, after.Info.CurrentProgrammerClock.TotalSeconds);
        }

        [Fact]
        public void FileExportedToTheActuatorImportsBack()
        {
            var controller = PumoriProgrammerController.Instance;
            // Ten bytes match the ten-byte UID field. The file's master UID below is built from
            // the same bytes, so the actuator accepts the export.
            Programmer.Actuator.ProgrammingMasterUid = new byte[] { 0, 0, 0, 0, 0, 0, 0x12, 0x34, 0x56, 0x78 };
            var downloaded = DownloadIntoDefaultKeyPlan(new ActuatorFile { Header = { Name = "Door 2", KeyPlanName = "Plan 8",
                DeviceId = Programmer.Actuator.DeviceId, ProgrammingMasterType = ProgrammingMasterType.UsbDongle,
                ProgrammingMasterUid = new UID(Programmer.Actuator.ProgrammingMasterUid) } });
            // The plug-ins export what the key plan's content lists; its master is the actuator's.
            var header = Run<KeyPlanContentLoadedEventArgs>(h => controller.LoadKeyPlanContent(
                new LoadKeyPlanContentContext { KeyPlan = downloaded.ParentProgrammerKeyPlan, FileKind = ProgrammerFileKind.ActuatorConfiguration }, h)).LoadedFileHeaders.Single();
            var exported = Run<FileExportedEventArgs>(h => controller.ExportFile(
                new ExportFileContext { ProgrammerFile = header, KeyPlan = downloaded.ParentProgrammerKeyPlan }, h));
            Assert.Equal(ExecutionResult.Successful, exported.GeneralResult);
            // The directory is the key plan id as four hex digits: id 0 gives "/KEYPLAN/0000/".
            var stored = Programmer.FileSystem.Resolve(string.Format("/KEYPLAN/{0:X4}/{1}", downloaded.ParentProgrammerKeyPlan.KeyPlanId, header.FileName));
            var sent = stored.Data;
            // The actuator must hold exactly the bytes stored on the programmer.
            Assert.Equal(sent, Programmer.Actuator.Configuration);
            // The actuator name comes from the exported file header, so reading it shows the
            // configuration is in use.
            Assert.Equal("Door 2", Run<ActuatorInfoLoadedEventArgs>(h => controller.LoadActuatorInfo(new ContextBase(), h)).Info.Name);

            // The programmer's copy is gone; the import brings the actuator's back.
            stored.Parent.Children.Remove(stored);
            // The import names no file; the header it returns gives the same file name the export
            // used.
            var imported = Run<FileImportedEventArgs>(h => controller.ImportFile(new ImportFileContext { FileKind = ProgrammerFileKind.ActuatorConfiguration }, h));
            Assert.Equal(ExecutionResult.Successful, imported.GeneralResult);
            Assert.Equal(header.FileName, imported.FileHeader.FileName);
            // The file is resolved again by its old full name, so the import wrote it back at the
            // same path with the same bytes.
            Assert.Equal(sent, Programmer.FileSystem.Resolve(stored.FullName).Data);
        }

        [Fact]
        public void ActuatorJoinsAndLeavesTheZigBeeNetwork()
        {
            var controller = PumoriProgrammerController.Instance;
            Assert.Equal(ExecutionResult.Successful, Run<ZigBeeNetworkJoinedEventArgs>(h => controller.JoinZigBeeNetwork(new ContextBase(), h)).GeneralResult);
            var joined = Run<ZigBeeInfoLoadedEventArgs>(h => controller.LoadZigBeeInfo(new ContextBase(), h)).Info;
            // The channel is cast so that both boxed values have the same type and Equal compares
            // values.
            Assert.Equal(new object[] { ZigBeeNetworkStatus.CommissioningSuccessful, Programmer.Actuator.NetworkChannel },
                new object[] { joined.JoinStatus, (byte?)joined.ZigBeeChannel });

            Assert.Equal(ExecutionResult.Successful, Run<ZigBeeNetworkLeftEventArgs>(h => controller.LeaveZigBeeNetwork(new ContextBase(), h)).GeneralResult);
            // After leaving, the status falls back to standalone instead of keeping the
            // commissioning result.
            Assert.Equal(ZigBeeNetworkStatus.StandaloneMode, Run<ZigBeeInfoLoadedEventArgs>(h => controller.LoadZigBeeInfo(new ContextBase(), h)).Info.JoinStatus);
        }

        [Fact]
        public void ActuatorFirmwareUpdateGivesTheActuatorTheVersion()
        {
            var updated = Run<ActuatorFirmwareUpdatedEventArgs>(h => PumoriProgrammerController.Instance.UpdateActuatorFirmware(
                new UpdateActuatorFirmwareContext { FirmwareVersion = "ACT-01.30NAA", Line = ActuatorLine.NLine }, h));
            Assert.Equal(ExecutionResult.Successful, updated.GeneralResult);
            // The version is read from the actuator itself, not from the event, so the update must
            // have reached the device.
            Assert.Equal("ACT-01.30NAA", Programmer.Actuator.FirmwareVersion);
        }

        [Fact]
        public void PinCheckUnlocksOnlyWithTheRightPin()
        {
            // The wrong PIN is tried first and the right one second, so the final state shows that
            // only the right PIN unlocks.
            Programmer.Pin = "4711";
            var controller = PumoriProgrammerController.Instance;
            foreach (var typed in new[] { "1234", "4711" })
            {
                Programmer.PinTypedByUser = typed;
                PinStateChangedEventArgs pinState = null;
                var entered = new ManualResetEventSlim();
                EventHandler<PinStateChangedEventArgs> handler = (s, e) => { pinState = e; entered.Set(); };
                // The result of the PIN entry arrives through PinStateChanged, separately from the
                // CheckPin callback, so each round waits for both.
                controller.PinStateChanged += handler;
                var check = Run<ShowPinEnterDialogEventArgs>(h => controller.CheckPin(new CheckPinContext { ShowPinEnterDialogOnProgrammer = true }, h));
                Assert.Equal(ExecutionResult.Successful, check.GeneralResult);
                // Both rounds start out locked, so the failed entry in the first round did not
                // unlock the programmer.
                Assert.Equal(ProgrammerPinProtectionStatus.ProtectedLocked, check.ProgrammerPinProtectionState);
                Assert.True(entered.Wait(Timeout));
                // The handler is removed in each round, so the next round's event is not also
                // written by the old handler.
                controller.PinStateChanged -= handler;
                Assert.Equal(typed == "4711", pinState.PinState == PinState.PinEnterOk);
            }

            // A default context shows no dialog on the programmer and only reads the protection
            // state.
            var after = Run<ShowPinEnterDialogEventArgs>(h => controller.CheckPin(new CheckPinContext(), h));
            Assert.Equal(ProgrammerPinProtectionStatus.ProtectedUnlocked, after.ProgrammerPinProtectionState);
        }

        [Fact]
        public void MemoryDumpWritesTheProgrammersFilesIntoAZip()
        {
            Programmer.FileSystem.CreateDirectory("/KEYPLAN/0001");
            // Index times 7, cut to a byte, gives a byte pattern that is not constant, so shifted
            // or reordered content in the archive would fail the comparison.
            var bmc = Enumerable.Range(0, 700).Select(i => (byte)(i * 7)).ToArray();
            Programmer.FileSystem.CreateFile("/KEYPLAN/0001/0001.BMC", bmc);
            Programmer.FileSystem.CreateFile("/FIRMWARE/A.BIN", new byte[] { 1, 2, 3 });
            // The port in the name keeps runs against different devices from sharing one archive.
            var zip = Path.Combine(Path.GetTempPath(), "pd1460-dump-" + Programmer.Port + ".zip");
            try
            {
                Assert.Equal(CommandResult.Success, RunJob(new Job(new DumpMemoryTask(zip, false))));
                using (var archive = ZipFile.OpenRead(zip))
                {
                    // Only the files under KEYPLAN appear, in this order. FIRMWARE/A.BIN and the
                    // STAT directory are not in the archive.
                    Assert.Equal(new[] { "KEYPLAN/0000/INFO.KPI", "KEYPLAN/0001/0001.BMC" }, archive.Entries.Select(e => e.FullName).ToArray());
                    var content = new MemoryStream();
                    archive.Entries[1].Open().CopyTo(content);
                    Assert.Equal(bmc, content.ToArray());
                }

                // A zip that can't be written ends the job with the plug-in's write error.
                Assert.Equal(CommandResult.Pd1460WriteFileError,
                    RunJob(new Job(new DumpMemoryTask(Path.Combine(zip, "no", "such.zip"), true))));
            }
            finally
            {
                // The finally block deletes the archive even when an assertion fails.
                File.Delete(zip);
            }
        }

        [Fact]
        public void ActuatorFirmwareFilesAreWrittenIntoTheirDirectoriesAndDeleted()
        {
            // The link file has DownloadOrder 1 and the firmware file 2.
            var firmware = new ProgrammerFileInfo { FileName = "A1B2.HEX", FolderName = "A1B2", Data = new byte[600], DownloadOrder = 2 };
            var link = new ProgrammerFileInfo { FileName = "A1B2.LNK", FolderName = "A1B2", Data = new byte[] { 1 }, DownloadOrder = 1 };
            var ember = new ProgrammerFileInfo { FileName = "EMBER.EBL", FolderName = TaskHelper.EmberFirmwareDirectoryName, Data = new byte[] { 2, 3 } };
            var setup = new ActuatorFirmwareInfo { ActuatorFirmwareFile = firmware, ActuatorFirmwareLinkFile = link, EmberFirmwareFile = ember };
            // The EMBER directory exists before the write job runs.
            Programmer.FileSystem.CreateDirectory("/EMBER");

            Assert.Equal(CommandResult.Successful, RunJob(new Job(new WriteActuatorFirmwareFilesTask(new List<ActuatorFirmwareInfo> { setup }))));
            // Only the length is checked, since the 600 bytes are all zero.
            Assert.Equal(600, Programmer.FileSystem.Resolve("/FIRMWARE/A1B2/A1B2.HEX").Data.Length);
            Assert.Equal(link.Data, Programmer.FileSystem.Resolve("/FIRMWARE/A1B2/A1B2.LNK").Data);
            Assert.Equal(ember.Data, Programmer.FileSystem.Resolve("/EMBER/EMBER.EBL").Data);

            // The delete list has no Ember file, so the Ember file must survive, as checked below.
            Assert.Equal(CommandResult.Successful, RunJob(new Job(new DeleteActuatorFirmwareFilesTask(new List<ActuatorFirmwareInfo>
            {
                new ActuatorFirmwareInfo { ActuatorFirmwareFile = firmware, ActuatorFirmwareLinkFile = link }
            }))));
            // The directory itself stays; only its files are removed.
            Assert.Empty(Programmer.FileSystem.Resolve("/FIRMWARE/A1B2").Children);
            Assert.NotNull(Programmer.FileSystem.Resolve("/EMBER/EMBER.EBL"));
        }

        [Fact]
        public void ActuatorFirmwareFilesWrittenAreListedBack()
        {
            var firmware = new ProgrammerFileInfo { FileName = "A1B2.HEX", FolderName = "A1B2", Data = new byte[600], DownloadOrder = 2 };
            var link = new ProgrammerFileInfo { FileName = "A1B2.LNK", FolderName = "A1B2", Data = new byte[] { 1 }, DownloadOrder = 1 };
            var ember = new ProgrammerFileInfo { FileName = "EMBER.EBL", FolderName = TaskHelper.EmberFirmwareDirectoryName, Data = new byte[] { 2 } };
            var other = new ProgrammerFileInfo { FileName = "C3D4.HEX", FolderName = "C3D4", Data = new byte[] { 3, 4 }, DownloadOrder = 2 };
            // The second entry has neither a link file nor an Ember file, so the listing must cope
            // with entries that lack them.
            Assert.Equal(CommandResult.Successful, RunJob(new Job(new WriteActuatorFirmwareFilesTask(new List<ActuatorFirmwareInfo>
            {
                new ActuatorFirmwareInfo { ActuatorFirmwareFile = firmware, ActuatorFirmwareLinkFile = link, EmberFirmwareFile = ember },
                new ActuatorFirmwareInfo { ActuatorFirmwareFile = other }
            }))));

            var task = new ReadActuatorFirmwareFilesTask();
            Assert.Equal(CommandResult.Successful, RunJob(new Job(task)));
            // The listing order is not fixed, so entries are sorted by file name before the
            // index-based checks.
            var listed = task.ActuatorFirmwareInfos.OrderBy(info => info.ActuatorFirmwareFile.FileName).ToList();
            Assert.Equal(new[] { "A1B2/A1B2.HEX 600", "C3D4/C3D4.HEX 2" },
                listed.Select(info => info.ActuatorFirmwareFile.FolderName + "/" + info.ActuatorFirmwareFile.FileName + " " + info.ActuatorFirmwareFile.FileSize));
            Assert.Equal("A1B2/A1B2.LNK", listed[0].ActuatorFirmwareLinkFile.FolderName + "/" + listed[0].ActuatorFirmwareLinkFile.FileName);
            Assert.Null(listed[1].ActuatorFirmwareLinkFile);

            // What is listed is what the delete task takes.
            Assert.Equal(CommandResult.Successful, RunJob(new Job(new DeleteActuatorFirmwareFilesTask(listed.Take(1).ToList()))));
            Assert.Empty(Programmer.FileSystem.Resolve("/FIRMWARE/A1B2").Children);
        }

        [Fact]
        public void FirmwareUpdateTransfersTheFirmwareAndRunsToTheEnd()
        {
            var firmware = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            var package = Path.Combine(Path.GetTempPath(), "pd1460-fw-" + Programmer.Port + ".zip");
            using (var archive = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                // The package holds a firmware image, an image file with two brace groups and a
                // text table.
                Add(archive, "PD1460.bin", firmware);
                Add(archive, "images.g", Encoding.ASCII.GetBytes("{0x01,0x02,0x03,0x04}\r\n{0x05,0x06}\r\n"));
                Add(archive, "texts.csv", Encoding.ASCII.GetBytes(";Language;English;German;\n;1;Yes;Ja;\n;2;No;Nein;\n"));
            }
            try
            {
                // The package must be recognized as programmer firmware before the updater is
                // started with it.
                Assert.True(Updating.ProgrammerPackage.IsProgrammerFirmwareFile(package));
                var updater = new ProgrammerUpdater();
                var updated = Run<FirmwareUpdatedEventArgs>(h =>
                {
                    // The handler is attached before StartUpdate, so a quick finish is not missed.
                    updater.FirmwareUpdated += h;
                    updater.StartUpdate(package, Device);
                });
                Assert.Equal(CommandResult.Ok_TransferFinished, updated.Result);
                // XMODEM pads the last block.
                Assert.Equal(firmware, Programmer.ReceivedFirmware.Take(firmware.Length).ToArray());
                // Each brace group in the image file becomes one image on the device, so there are
                // 2.
                Assert.Equal(2, Programmer.Images.Count);
                // The programmer restarts exactly once after the transfer.
                Assert.Equal(1, Programmer.NumberOfResets);
            }
            finally
            {
                File.Delete(package);
            }
        }

        [Fact]
        public void FirmwareUpdateWithImagesOnlyReportsTheImagesProgress()
        {
            var firmware = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var updater = new ProgrammerUpdater();
            // A concurrent queue is used because the updater raises the progress events on its own
            // thread while the test reads them.
            var statuses = new System.Collections.Concurrent.ConcurrentQueue<UpdateStatus>();
            updater.FirmwareUpdating += (s, e) => statuses.Enqueue(e.Status);
            var updated = Run<FirmwareUpdatedEventArgs>(h =>
            {
                updater.FirmwareUpdated += h;
                // The firmware comes from a stream, and a single four-byte image is passed in the
                // list, so one image is expected.
                updater.StartUpdate(new MemoryStream(firmware), null, new List<byte[]> { new byte[] { 1, 2, 3, 4 } }, null, Device);
            });
            Assert.Equal(CommandResult.Ok_TransferFinished, updated.Result);
            Assert.Equal(1, Programmer.Images.Count);
            // The image writing reports its progress.
            Assert.True(SpinWait.SpinUntil(() => statuses.Contains(UpdateStatus.Images), 5000));
        }

        private static void Add(ZipArchive archive, string name, byte[] data)
        {
            // The entry stream is disposed before the next entry is created, since a zip archive
            // open for creating allows only one open entry stream at a time.
            using (var stream = archive.CreateEntry(name).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        [Fact]
        public void VanishedProgrammerEndsTheJobWithTheConnectionError()
        {
            // Unplugged while the job's first command (firmware service) waits for its answer.
            Programmer.VanishOnSapi = 0x26;
            // The job runs inside the action, so the assertion on its result and the Disconnected
            // event are both awaited. A wrong result throws out through WaitForState.
            var result = WaitForState(ConnectionState.Disconnected,
                () => Assert.Equal(CommandResult.CommunicationConnectionLost, RunJob(new Job(new Tasks.Programmer.GetProgrammerInfoTask()))));
            Assert.Equal(ConnectionState.Disconnected, result);
        }
    }
}

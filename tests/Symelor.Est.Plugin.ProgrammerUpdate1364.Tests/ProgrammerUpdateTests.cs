using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Symelor.Est.Plugin.ProgrammerUpdate1364.Steps;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.PdRemoteControl;
using Symelor.Garlenor.SmartCom.Update;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Stubs.Pd1364;
using Xunit;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Tests
{
    /// <summary>
    /// The package rule (StepChooseFile) and the family comparison (StepFirmwareVersions) live in
    /// steps whose fields are WPF types (CollectionView, ImageSource), which Mono cannot load; so do
    /// the updating step and the plug-in class. Tested here: the SmartCom calls the steps make, in
    /// their order, against the PD1364 stand-in behind the FTD2XX.dll stand-in, and the finished
    /// step. One class: PdFirmwareUpdate is one shared instance and the device list is process-wide.
    /// </summary>
    public class ProgrammerUpdateTests
    {
        private class FinishedWizard : WizardNavigatorBase<FirmwareUpdateData>
        {
            protected override void OnAddSteps()
            {
                AddStep(new StepFinished());
            }
        }

        [Fact]
        public void FirmwareAndChosenLanguageOfThePackageGoIntoTheOneProgrammer()
        {
            using (var programmer = Attach("KEF_01.25SA"))
            {
                string bin = WriteImage("KEF_01.30SA", 3000);
                string lng = WriteImage("KEF_01.30LA", 700);
                try
                {
                    // StepChooseFile: exactly one PD1364 on the FTDI lookup.
                    var settings = new FtdiSettings { Baudrate = 38400, DataBits = 8, StopBits = StopBits.One, Parity = Parity.None, ReadTimeOut = 1000, WriteTimeOut = 1000 };
                    Assert.Single(new FtdiDeviceManager(0x0403, 0xD7F8, settings).Lookup());
                    // StepFirmwareVersions: "ATI0" through PdRemoteControl.
                    Assert.Equal("KEF_01.25SA", ReadProgrammerVersion());

                    // StepUpdating: the .bin, then the chosen .lng.
                    Assert.Equal(UpdateStatusCode.UpdateSuccessful, Update(bin));
                    Assert.Equal("KEF_01.30SA", programmer.FirmwareVersion);
                    Assert.Equal(File.ReadAllBytes(bin), programmer.Firmware.Take(3000));
                    Assert.Equal(UpdateStatusCode.UpdateSuccessful, Update(lng));
                    Assert.Equal(File.ReadAllBytes(lng), programmer.Firmware.Take(700));
                }
                finally
                {
                    File.Delete(bin);
                    File.Delete(lng);
                }
            }
        }

        /// <summary>
        /// A standard firmware for a remote programmer: SmartCom refuses it under the name the
        /// updating step reads as WrongProgrammerFirmware, and the programmer keeps its firmware.
        /// </summary>
        [Fact]
        public void FirmwareOfAnotherFamilyIsRefusedAsWrongProgrammerFirmware()
        {
            using (var programmer = Attach("KEF_01.25RA"))
            {
                string bin = WriteImage("KEF_01.30SA", 500);
                try
                {
                    Assert.Equal(UpdateStatusCode.WrongProgrammerFirmware, Update(bin));
                    Assert.Equal("KEF_01.25RA", programmer.FirmwareVersion);
                    Assert.Null(programmer.Firmware);
                }
                finally
                {
                    File.Delete(bin);
                }
            }
        }

        [Theory]
        [InlineData(UpdateResult.Successful, "WizardPd1364FwFinishedTitle", "WizardPd1364FwFinishedDescriptionSuccesful")]
        [InlineData(UpdateResult.LanguageUpdatedCanceled, "WizardPd1364FwFinishedErrorAnyTitle", "WizardPd1364FwFinishedDescriptionErrorLanguageUpdate")]
        [InlineData(UpdateResult.ProgrammerNotAvailable, "WizardPd1364FwFinishedErrorAnyTitle", "WizardPd1364FwFinishedDescriptionErrorAny")]
        public void FinishedStepShowsTheTextsOfTheResult(UpdateResult result, string titleKey, string textKey)
        {
            var wizard = new FinishedWizard();
            wizard.DataContext.Result = result;
            wizard.Begin();

            var step = wizard.GetStep<StepFinished>();
            Assert.Equal(TranslationManager.Translate(titleKey), step.TitleText);
            Assert.Equal(TranslationManager.Translate(textKey), step.InfoText);
        }

        private static Pd1364StandIn Attach(string firmwareVersion)
        {
            var programmer = new Pd1364StandIn(firmwareVersion);
            Environment.SetEnvironmentVariable("FTD2XX_STUB_DEVICES", $"0403,D7F8,86208620,PD1364,{programmer.Port}");
            return programmer;
        }

        /// <summary>
        /// A firmware image as a package holds it: some bytes, the version string, more bytes.
        /// </summary>
        private static string WriteImage(string version, int length)
        {
            var image = new byte[length];
            new Random(length).NextBytes(image);
            Encoding.ASCII.GetBytes(version).CopyTo(image, 64);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, image);
            return file;
        }

        private static string ReadProgrammerVersion()
        {
            string version = null;
            var received = new ManualResetEventSlim();
            RemoteTextReceivedHandler onText = text =>
            {
                if (version == null && text.Length >= 11)
                {
                    version = text.Trim();
                    received.Set();
                }
            };
            Assert.True(PdRemoteControl.Open(new ConfigUsb()));
            PdRemoteControl.TextReceived += onText;
            try
            {
                PdRemoteControl.WriteLine("ATI0");
                received.Wait(5000);
            }
            finally
            {
                PdRemoteControl.TextReceived -= onText;
                PdRemoteControl.Close();
            }
            return version;
        }

        private static UpdateStatusCode Update(string file)
        {
            var update = PdFirmwareUpdate.GetInstance();
            UpdateStatusCode? status = null;
            var finished = new ManualResetEventSlim();
            UpdateProgressHandler onProgress = percentDone => { };
            UpdateFinishedHandler onFinished = cause =>
            {
                status = cause;
                finished.Set();
            };
            update.UpdateProgress += onProgress;
            update.UpdateFinished += onFinished;
            try
            {
                update.Start(file, new ConfigUsb());
                Assert.True(finished.Wait(30000));
            }
            finally
            {
                update.UpdateProgress -= onProgress;
                update.UpdateFinished -= onFinished;
            }
            return status.Value;
        }
    }
}

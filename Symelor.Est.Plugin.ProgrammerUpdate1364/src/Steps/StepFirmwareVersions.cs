/*
 * Reads the connected programmer's firmware identification string and compares its variant marker
 * with that of the firmware file. It publishes compatibility, version text, info text and an image
 * as bindable properties, and enables Next only for allowed combinations. On activation a
 * background task sends "ATI0", waits up to one second for a reply, analyzes the result, closes
 * the channel and starts a loop that polls the USB device list every 200 ms. When the device
 * disappears the step shows the connect-programmer state. When exactly one device appears again,
 * the query runs again and the loop ends until the query starts a new one. Deactivation clears the
 * flag that keeps the loop running.
 */
using Symelor.Est.Configuration;
using Symelor.Garlenor.SmartCom;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.PdRemoteControl;
using Symelor.Shared.Drivers.Usb;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Symelor.Shared.Wpf;
using Symelor.Shared.Wpf.Wizard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Steps
{
    public enum FirmwareCompatibility
    {
        NoProgrammer,
        Compatible,
        CompatibleWithoutFirmwareVersion,
        IncompatibleRemoteProgrammer,
        IncompatibleStandardProgrammer
    }

    public class StepFirmwareVersions: WizardStepBase<FirmwareUpdateData>
    {
        private FirmwareCompatibility _Compatibility;
        private string _FirmwareVersionProgrammer;
        private string _InfoText;
        private ImageSource _InfoImage;

        /// <summary>
        /// One image per state, filled in the constructor: Info for both compatible states, Error
        /// for both incompatible states, and NoneProgrammer for no programmer.
        /// </summary>
        private Dictionary<FirmwareCompatibility, ImageSource> InfoImages { get; set; }

        private FtdiDeviceManager FtdiManager { get; set; }
        /// <summary>
        /// Read once per loop pass, so the polling loop ends within about one 200 ms pass after
        /// deactivation.
        /// </summary>
        private Boolean DoCheckProgrammerAvailability { get; set; }


        public FirmwareCompatibility Compatibility
        {
            get { return this._Compatibility; }
            set { ChangeAndNotify(ref this._Compatibility, value); }
        }

        public String FirmwareVersionProgrammer
        {
            get { return this._FirmwareVersionProgrammer; }
            set { ChangeAndNotify(ref this._FirmwareVersionProgrammer, value); }
        }

        public String InfoText
        {
            get { return this._InfoText; }
            set { ChangeAndNotify(ref this._InfoText, value); }
        }

        public ImageSource InfoImage
        {
            get { return this._InfoImage; }
            set { ChangeAndNotify(ref this._InfoImage, value); }
        }


        public StepFirmwareVersions()
            : base(false, true, true, false)
        {
            InfoImages = new Dictionary<FirmwareCompatibility, ImageSource>();
            // Pack URIs resolve the images as resources of the plugin assembly.
            var imageUri = new Uri("pack://application:,,,/Symelor.Est.Plugin.ProgrammerUpdate1364;component/Images/Info.png", UriKind.RelativeOrAbsolute);
            InfoImages.Add(FirmwareCompatibility.Compatible, BitmapFrame.Create(imageUri));
            InfoImages.Add(FirmwareCompatibility.CompatibleWithoutFirmwareVersion, BitmapFrame.Create(imageUri));
            imageUri = new Uri("pack://application:,,,/Symelor.Est.Plugin.ProgrammerUpdate1364;component/Images/Error.png", UriKind.RelativeOrAbsolute);
            InfoImages.Add(FirmwareCompatibility.IncompatibleRemoteProgrammer, BitmapFrame.Create(imageUri));
            InfoImages.Add(FirmwareCompatibility.IncompatibleStandardProgrammer, BitmapFrame.Create(imageUri));
            imageUri = new Uri("pack://application:,,,/Symelor.Est.Plugin.ProgrammerUpdate1364;component/Images/NoneProgrammer.png", UriKind.RelativeOrAbsolute);
            InfoImages.Add(FirmwareCompatibility.NoProgrammer, BitmapFrame.Create(imageUri));

            // Serial settings of 38400 baud, 8 data bits, no parity and 1 stop bit, with 1000 ms
            // read and write timeouts.
            var settings = new FtdiSettings
            {
                Baudrate = 38400,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                ReadTimeOut = 1000,
                WriteTimeOut = 1000
            };

            // Used only for Lookup in the availability loop.
            this.FtdiManager = new FtdiDeviceManager(0x403, 0xD7F8, settings);
        }

        private void CheckProgrammerAvailability()
        {
            while (this.DoCheckProgrammerAvailability)
            {
                var devices = this.FtdiManager.Lookup();
                // Exactly one device and a result already shown: nothing has changed, so polling
                // continues.
                if (devices.Count == 1 && this.Compatibility != FirmwareCompatibility.NoProgrammer)
                {
                    Thread.Sleep(200);
                    continue;
                }

                // The programmer is back after being reported missing. The query runs again and
                // this loop stops, because the query starts a new loop when it finishes.
                if (devices.Count == 1 && this.Compatibility == FirmwareCompatibility.NoProgrammer)
                {
                    Task.Factory.StartNew(this.GetProgrammerFirmwareVersion);
                    break;
                }

                // Zero devices or more than one are both treated as no programmer; the state is
                // set again on each pass and Next stays disabled.
                this.Compatibility = FirmwareCompatibility.NoProgrammer;
                this.FirmwareVersionProgrammer = String.Empty;
                this.InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoConnectProgrammer");
                this.InfoImage = this.InfoImages[FirmwareCompatibility.NoProgrammer];
                SetCanNext(false);
                Thread.Sleep(200);
            }
        }

        protected override void OnActivated()
        {
            this.CanNext = false;
            this.DoCheckProgrammerAvailability = true;

            // The first query runs immediately; NoProgrammer is the starting state the
            // availability loop compares against.
            this.Compatibility = FirmwareCompatibility.NoProgrammer;
            Task.Factory.StartNew(this.GetProgrammerFirmwareVersion);
        }

        protected override void OnDeactivated()
        {
            this.DoCheckProgrammerAvailability = false;
        }


        private void GetProgrammerFirmwareVersion()
        {
            try
            {
                // The wait loop below treats any non-empty version as the reply, so the old value
                // has to be cleared first.
                FirmwareVersionProgrammer = string.Empty;
                InfoText = string.Empty;
                InfoImage = null;
                if (PdRemoteControl.Open(new ConfigUsb()))
                {
                    PdRemoteControl.TextReceived += OnFirmwareVersionReceived;
                    // The reply arrives asynchronously through TextReceived and is stored by
                    // OnFirmwareVersionReceived.
                    PdRemoteControl.WriteLine("ATI0");

                    var watchdog = new Stopwatch();
                    watchdog.Start();
                    // Polls every 100 ms. Both exits unsubscribe, close the channel and start the
                    // availability loop. On timeout the version is still empty, so the analysis
                    // yields CompatibleWithoutFirmwareVersion.
                    while (true)
                    {
                        if (!String.IsNullOrEmpty(FirmwareVersionProgrammer))
                        {
                            AnalyzeFirmwareCompatibility();

                            PdRemoteControl.TextReceived -= OnFirmwareVersionReceived;
                            PdRemoteControl.Close();

                            Task.Factory.StartNew(CheckProgrammerAvailability);
                            return;
                        }

                        if (watchdog.Elapsed > new TimeSpan(0, 0, 0, 0, 1000)) // 1 second timeout
                        {
                            AnalyzeFirmwareCompatibility();

                            PdRemoteControl.TextReceived -= OnFirmwareVersionReceived;
                            PdRemoteControl.Close();

                            Task.Factory.StartNew(CheckProgrammerAvailability);
                            return;
                        }
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    // Open failed and the version is empty, so this also yields
                    // CompatibleWithoutFirmwareVersion with Next enabled; the availability loop
                    // then reports NoProgrammer if it does not see exactly one device.
                    AnalyzeFirmwareCompatibility();
                    Task.Factory.StartNew(CheckProgrammerAvailability);
                }
            }
            catch (Exception)
            {
                AnalyzeFirmwareCompatibility();
                Task.Factory.StartNew(CheckProgrammerAvailability);
            }
        }

        private void OnFirmwareVersionReceived(string text)
        {
            // The lock makes the check-and-set atomic, so only the first received line of at least
            // 11 characters is kept and later lines are ignored.
            lock (this)
            {
                if (String.IsNullOrWhiteSpace(FirmwareVersionProgrammer) && text.Length >= 11)
                {
                    FirmwareVersionProgrammer = text.Trim();
                }
            }
        }

        private void AnalyzeFirmwareCompatibility()
        {
            // An empty version, one shorter than 11 characters or one not starting with "KEF" is
            // shown as unknown, but Next is still allowed.
            if ((String.IsNullOrWhiteSpace(FirmwareVersionProgrammer)) ||
                FirmwareVersionProgrammer.Length < 11 ||
                !FirmwareVersionProgrammer.StartsWith("KEF", StringComparison.InvariantCultureIgnoreCase))
            {
                FirmwareVersionProgrammer = TranslationManager.Translate("WizardPd1364FwVersionsProgrammerVersionUnknown");
                Compatibility = FirmwareCompatibility.CompatibleWithoutFirmwareVersion;
                InfoImage = this.InfoImages[FirmwareCompatibility.CompatibleWithoutFirmwareVersion];
                InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoCompatibleWithoutFirmwareVersion");
                SetCanNext(true);
            }
            else
            if (String.Equals(FirmwareVersionProgrammer.Substring(9, 2), "RA") || String.Equals(FirmwareVersionProgrammer.Substring(9, 2), "QA"))
            {
                // The two characters at index 9–10 mark the variant. A programmer showing RA or QA
                // needs a firmware file with RA or QA at the same position, or the result is
                // IncompatibleRemoteProgrammer. FirmwareVersionFile needs at least 11 characters,
                // or Substring throws.
                if (String.Equals(DataContext.FirmwareVersionFile.Substring(9, 2), "RA") || String.Equals(DataContext.FirmwareVersionFile.Substring(9, 2), "QA"))
                {
                    Compatibility = FirmwareCompatibility.Compatible;
                    InfoImage = this.InfoImages[FirmwareCompatibility.Compatible];
                    InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoCompatible");
                    SetCanNext(true);
                }
                else
                {
                    Compatibility = FirmwareCompatibility.IncompatibleRemoteProgrammer;
                    InfoImage = this.InfoImages[FirmwareCompatibility.IncompatibleRemoteProgrammer];
                    InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoIncompatibleRemoteProgrammer");
                    SetCanNext(false);
                }
            }
            else
            {
                // A programmer without RA/QA is incompatible with an RA/QA file and compatible
                // with any other file.
                if (String.Equals(DataContext.FirmwareVersionFile.Substring(9, 2), "RA") || String.Equals(DataContext.FirmwareVersionFile.Substring(9, 2), "QA"))
                {
                    Compatibility = FirmwareCompatibility.IncompatibleStandardProgrammer;
                    InfoImage = this.InfoImages[FirmwareCompatibility.IncompatibleStandardProgrammer];
                    InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoIncompatibleStandardProgrammer");
                    SetCanNext(false);
                }
                else
                {
                    Compatibility = FirmwareCompatibility.Compatible;
                    InfoImage = this.InfoImages[FirmwareCompatibility.Compatible];
                    InfoText = TranslationManager.Translate("WizardPd1364FwVersionInfoCompatible");
                    SetCanNext(true);
                }
            }
        }

        private delegate void SetCanNextDelegate(Boolean enable);
        private void SetCanNext(Boolean enable)
        {
            // Called from background tasks, so the call is repeated on the dispatcher before
            // CanNext is set.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // CrossThread access.
                Application.Current.Dispatcher.Invoke(new SetCanNextDelegate(SetCanNext), new object[] { enable });
            }
            else
            {
                this.CanNext = enable;
            }
        }
    }
}

/*
 * Lets the user pick a firmware file while the shared BelreTix connection manager runs in
 * auto-connect mode, and enables Next only once a device is connected and the file is usable.
 * Connection and password events come from the manager and may arrive off the UI thread, so every
 * path into the Next check goes through CheckIfCanNext, which runs CheckCanNext on the dispatcher.
 * Handlers are attached in OnActivated and removed in OnDeactivated, which also copies the chosen
 * path back into the shared DataContext.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.BelreTixUpdate.Steps
{
    public class StepChooseFile : WizardStepBase<BelreTixUpdateData>
    {
        private string _FullFileName;
        private string _FirmwareVersionText;
        /// <summary>
        /// Set only by OnConnectionStateChanged; it stays false until a Connected state is
        /// reported.
        /// </summary>
        private bool _Connected = false;
        private bool _IsOverrideWarningActive;
        private Visibility _OverrideWarningBoxVisibility;

        public string FullFileName
        {
            get { return _FullFileName; }
            set
            {
                _FullFileName = value;
                CheckIfCanNext();
            }
        }

        public string FirmwareVersionText
        {
            get
            {
                return _FirmwareVersionText;
            }

            set
            {
                if (this.FirmwareVersionText != value)
                {
                    _FirmwareVersionText = value;

                    this.Notify("FirmwareVersionText");
                }
            }
        }

        public StepChooseFile()
        {
            CanFinish = false;
        }

        public bool IsOverrideWarningActive
        {
            get
            {
                return this._IsOverrideWarningActive;
            }

            set
            {
                if (this.IsOverrideWarningActive != value)
                {
                    this._IsOverrideWarningActive = value;

                    this.Notify("IsOverrideWarningActive");

                    this.CheckCanNext();
                }
            }
        }

        public Visibility OverrideWarningBoxVisibility
        {
            get
            {
                return this._OverrideWarningBoxVisibility;
            }

            set
            {
                if (this.OverrideWarningBoxVisibility != value)
                {
                    this._OverrideWarningBoxVisibility = value;

                    this.Notify("OverrideWarningBoxVisibility");
                }
            }
        }

        /// <summary>
        /// There are three outcomes. A missing file or no connection disables Next and hides the
        /// warning. A file that FirmwarePackage.IsFileAcceptable rejects shows the warning and lets
        /// Next follow the override checkbox. Otherwise Next is on. For example, an existing but
        /// rejected zip with the override unticked gives CanNext false; ticking it calls this again
        /// and gives true.
        /// </summary>
        private void CheckCanNext()
        {
            if (!File.Exists(this.FullFileName) || !this._Connected)
            {
                this.CanNext = false;
                this.OverrideWarningBoxVisibility = Visibility.Hidden;
                return;
            }

            if (!FirmwarePackage.IsFileAcceptable(this.FullFileName))
            {
                this.OverrideWarningBoxVisibility = Visibility.Visible;
                this.CanNext = this.IsOverrideWarningActive;
                return;
            }

            this.OverrideWarningBoxVisibility = Visibility.Hidden;
            this.CanNext = true;
        }

        protected override void OnActivated()
        {
            FullFileName = this.DataContext.FullFileName;

            // The handlers are removed again in OnDeactivated, when the step is left or the wizard
            // closes.
            BelreTixConnectionManager.Instance.PasswordProtectionStateEstablished += OnPasswordProtectionStateEstablished;
            BelreTixConnectionManager.Instance.ConnectionStateChanged += OnConnectionStateChanged;
            // The mode is switched only after both handlers are attached, so any state change that
            // follows the switch reaches them.
            BelreTixConnectionManager.Instance.ConnectionMode = ConnectionMode.AutoConnect;
        }

        private void OnPasswordProtectionStateEstablished(object sender, EventArgs<UnlockState> e)
        {
            // Only the default-PIN and unlocked states act: the connection is reset and unlocked
            // with a fixed four-byte list. Every other UnlockState is ignored.
            switch (e.Data)
            {
                case UnlockState.PIN_OK_Default:
                case UnlockState.Unlocked:
                    if (BelreTixConnectionManager.Instance.Connection != null)
                    {
                        BelreTixConnectionManager.Instance.Connection.ResetPassword();
                        BelreTixConnectionManager.Instance.Connection.Unlock(new System.Collections.Generic.List<byte>() { 0, 0, 0, 0 });
                    }
                    break;
            }
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            // Any state other than Connected, such as a disconnect, clears the flag, so Next drops
            // back to disabled.
            this._Connected = false;
            if (e.ConnectionState == Symelor.Shared.Communication.Connection.ConnectionState.Connected)
            {
                this._Connected = true;
                string firmwareVersion = BelreTixConnectionManager.Instance.FirmwareVersion;
                // With no version string, the previous text is kept.
                if (!string.IsNullOrEmpty(firmwareVersion))
                {
                    FirmwareVersionText = string.Format(TranslationManager.Translate("WizardUpdateBNetChooseFileActualFirmwareVersion"), firmwareVersion);
                }
            }
            CheckIfCanNext();
        }

        protected override void OnDeactivated()
        {
            // StepUpdating reads this path for the download and OnWizardClosed persists it.
            // ConnectionMode is not changed here, so it stays AutoConnect while the later steps
            // run.
            this.DataContext.FullFileName = FullFileName;
            BelreTixConnectionManager.Instance.PasswordProtectionStateEstablished -= OnPasswordProtectionStateEstablished;
            BelreTixConnectionManager.Instance.ConnectionStateChanged -= OnConnectionStateChanged;
        }

        private delegate void NormalMethodHandler();

        private void CheckIfCanNext()
        {
            // Dispatcher.Invoke is synchronous, so a background caller waits until the check has
            // run on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new NormalMethodHandler(this.CheckIfCanNext));
                return;
            }
            CheckCanNext();
        }
    }
}

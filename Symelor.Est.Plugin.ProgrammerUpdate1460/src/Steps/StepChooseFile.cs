/*
 * Drives the first wizard step. While the step is active it shows the connected programmer's
 * firmware version, and on Next it validates the chosen package before handing the single attached
 * programmer to the updating step. Activation subscribes to connection changes and turns on
 * auto-connect. Deactivation undoes both, disconnects and copies the file path back into the
 * shared data. When the programmer is already connected, Next stays on this step and asks the
 * programmer for a PIN check. The asynchronous callback then looks the device up again and
 * switches to the updating step itself.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.PumoriController.Controller;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Garlenor.PumoriController.Driver;
using Symelor.Garlenor.PumoriController.Updating;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Steps
{
   public class StepChooseFile : WizardStepBase<FirmwareUpdateData>
   {
      private string? _FullFileName;
      private string? _CurrentFirmwareVersion;

      public string? FullFileName
      {
         get { return _FullFileName; }
         // Next is enabled only when the path names an existing file, so a folder path or null
         // leaves it disabled. This setter raises no change notification.
         set
         {
            _FullFileName = value;
            CanNext = File.Exists(_FullFileName);
         }
      }
      public string? CurrentFirmwareVersion
      {
         get { return _CurrentFirmwareVersion; }
         set { ChangeAndNotify(ref _CurrentFirmwareVersion, value); }
      }

      public StepChooseFile() : base(false, false, true, false) { }

      protected override void OnActivated()
      {
         this.CurrentFirmwareVersion = "---";
         Pd1460DeviceManager.Instance.ConnectionStateChanged += new EventHandler<ConnectionStateEventArgs>(OnConnectionStateChanged);
         Pd1460DeviceManager.Instance.AutoConnect = true;
         // Assigning through the property rather than the field recomputes CanNext for the path
         // carried in the shared data.
         this.FullFileName = this.DataContext.FullFileName;
      }

      protected override void OnDeactivated()
      {
         // A new delegate for the same method and target removes the one added in OnActivated,
         // because delegates compare by target and method.
         Pd1460DeviceManager.Instance.ConnectionStateChanged -= new EventHandler<ConnectionStateEventArgs>(OnConnectionStateChanged);
         Pd1460DeviceManager.Instance.AutoConnect = false;
         Pd1460DeviceManager.Instance.Disconnect();
         this.DataContext.FullFileName = this.FullFileName;
      }

      protected override IWizardStep? OnNext()
      {
         if (!ProgrammerPackage.IsProgrammerFirmwareFile(this.FullFileName))
         {
            MessageBox.Show(TranslationManager.Translate("WizardPdFwChooseFileFileInvalidMsg"),
                                TranslationManager.Translate("MainWindowApplicationName"),
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return null;
         }

         if (!SignatureHelper.CheckAndShowMessage(this.FullFileName))
         {
            return null;
         }

         // Looks up attached devices afresh with the programmer's vendor/product id and driver
         // settings. Exactly one device must be found. None, several or a null result falls
         // through to the no-programmer message and clears Device.
         DeviceManager programmerDeviceManager = new FtdiDeviceManager(Pd1460DeviceManager.VendorProductId, ProgrammerDriver.FtdiSettings);
         var devices = programmerDeviceManager.Lookup();
         if (devices != null && devices.Count == 1)
         {
            if (Pd1460DeviceManager.Instance.IsProgrammerConnected)
            {
               // programmer protected with a higher passwort level 2 and we still have a connection
               PumoriProgrammerController.Instance.CheckPin(
                  new Symelor.Garlenor.DTO.Programmer.Parameter.CheckPinContext()
                  { 
                     ShowPinEnterDialogOnProgrammer = false
                  }, OnShowPinEnterDialogExecuted);
               return null; // keep device instance open for new firmware update process!
            }
            else
            {
               Pd1460DeviceManager.Instance.AutoConnect = false;
               // prepare new step to check programmer
               base.DataContext.Device = devices[0];
               return base.WizardContext.GetStep<StepUpdating>();
            }
         }
         MessageBox.Show(TranslationManager.Translate("WizardPdFwChooseFileNoneProgrammerMsg"),
                             TranslationManager.Translate("MainWindowApplicationName"),
                             MessageBoxButton.OK, MessageBoxImage.Asterisk);
         this.DataContext.Device = null;
         return null;
      }
      protected override IWizardStep? GetNextStep()
      {
         return base.WizardContext.GetStep<StepUpdating>();
      }

      private void OnShowPinEnterDialogExecuted(object? sender, ShowPinEnterDialogEventArgs args)
      {
         // The PIN result may arrive off the UI thread. In that case the handler re-invokes itself
         // synchronously on the dispatcher, so message boxes and step changes run there.
         if (!Application.Current.Dispatcher.CheckAccess())
         {
            Application.Current.Dispatcher.Invoke(new EventHandler<ShowPinEnterDialogEventArgs>(OnShowPinEnterDialogExecuted), sender, args);
            return;
         }

         if (args.ProgrammerPinProtectionState == Garlenor.DTO.Programmer.EventArguments.ProgrammerPinProtectionStatus.EnteredCorrect)
         {
            // now close connection
            Pd1460DeviceManager.Instance.AutoConnect = false;
            Pd1460DeviceManager.Instance.Disconnect();
            // This 200 ms pause runs on the UI thread, since the handler was marshalled there, and
            // sits between the disconnect and the new device lookup.
            Thread.Sleep(200);

            // try to open programmer again and we should get the device Normal but not ProgrammerConnected because of closed PIN protection
            DeviceManager programmerDeviceManager = new FtdiDeviceManager(Pd1460DeviceManager.VendorProductId, ProgrammerDriver.FtdiSettings);
            var devices = programmerDeviceManager.Lookup();
            // If the lookup does not find exactly one device, Device keeps whatever value it had,
            // and the step change still happens.
            if (devices != null && devices.Count == 1)
            {
               base.DataContext.Device = devices[0];
            }

            base.WizardContext.SetCurrentStep(base.WizardContext.GetStep<StepUpdating>()); // prepare new step to check programmer
         }
         else
         {
            // Any state other than EnteredCorrect leaves the wizard on this step and shows the
            // PIN-protected message.
            MessageBox.Show(TranslationManager.Translate("WizardPdFwChooseFileProgrammerPinProtectedMsg"),
                             TranslationManager.Translate("MainWindowApplicationName"),
                             MessageBoxButton.OK, MessageBoxImage.Asterisk);
         }
      }

      private void OnConnectionStateChanged(object? sender, ConnectionStateEventArgs args)
      {
         if (args.ConnectionState == ConnectionState.Connected)
         {
            // Reads ConnectedDevice and discards the value, then loads the programmer info
            // asynchronously. OnProgrammerInfoLoaded fills in the version.
            var _ = Pd1460DeviceManager.Instance.ConnectedDevice;
            PumoriProgrammerController.Instance.LoadProgrammerInfo(null, OnProgrammerInfoLoaded);
         }
         else
         {
            // Any state other than Connected shows the placeholder again.
            this.CurrentFirmwareVersion = "---";
         }
      }
      private void OnProgrammerInfoLoaded(object? sender, ProgrammerInfoLoadedEventArgs args)
      {
         this.CurrentFirmwareVersion = args.Info!.FirmwareVersion;
      }
   }
}

/*
 * Runs the firmware transfer. Activating the step creates a ProgrammerUpdater, subscribes to its
 * progress and completion events, and starts the update with the file and device from the shared
 * data. Progress is copied into a bindable property. Completion stores the result and moves the
 * wizard to the finished step.
 */
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.FirmwareUpdate;
using Symelor.Shared.Wpf.Wizard;
using System;
using System.Windows;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Steps
{
   public class StepUpdating : WizardStepBase<FirmwareUpdateData>
   {
      private int _Progress;
      public int Progress
      {
         get
         {
            return this._Progress;
         }
         set
         {
            // Notifies only on a real change, so repeated equal progress values cause no binding
            // updates.
            if (_Progress != value)
            {
               this._Progress = value;
               this.Notify();
            }
         }
      }

      public StepUpdating() : base(false, false, false, false) { }

      private void OnFirmwareUpdating(object? sender, FirmwareUpdatingEventArgs e)
      {
         this.Progress = e.Progress;
      }
      private void OnFirmwareUpdated(object? sender, FirmwareUpdatedEventArgs e)
      {
         // Completion is handled on the UI thread. When called off it, the handler re-invokes
         // itself through the dispatcher.
         if (!Application.Current.Dispatcher.CheckAccess())
         {
            Application.Current.Dispatcher.Invoke(new EventHandler<FirmwareUpdatedEventArgs>(OnFirmwareUpdated), sender, e);
            return;
         }

         this.DataContext.Result = e.Result;
         base.WizardContext.SetCurrentStep(base.WizardContext.GetStep<StepFinished>());
      }

      protected override void OnActivated()
      {
         var programmerUpdater = new ProgrammerUpdater();
         programmerUpdater.FirmwareUpdated += new EventHandler<FirmwareUpdatedEventArgs>(OnFirmwareUpdated);
         programmerUpdater.FirmwareUpdating += new EventHandler<FirmwareUpdatingEventArgs>(OnFirmwareUpdating);

         // The file and device both come from StepChooseFile, and each activation creates a new
         // updater.
         programmerUpdater.StartUpdate(this.DataContext.FullFileName!, this.DataContext.Device!);
      }
   }
}

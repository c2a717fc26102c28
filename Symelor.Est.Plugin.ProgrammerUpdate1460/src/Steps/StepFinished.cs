/*
 * Shows the final wizard page, choosing the title and text from the result that the updating step
 * stored in the shared data.
 */
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Steps
{
   public class StepFinished : WizardStepBase<FirmwareUpdateData>
   {
      private string? _InfoText;
      private string? _TitleText;
      private CommandResult _Result;

      public string? InfoText
      {
         get { return this._InfoText; }
         set { ChangeAndNotify(ref _InfoText, value); }
      }
      public string? TitleText
      {
         get { return this._TitleText; }
         set { ChangeAndNotify(ref _TitleText, value); }
      }
      public CommandResult Result
      {
         get { return this._Result; }
         set
         {
            this._Result = value;
            // Unlike the text properties, this setter notifies even when the value is unchanged.
            Notify();
         }
      }

      public StepFinished() : base(false, false, false, true) { }

      protected override void OnActivated()
      {
         // Copies the result on each activation so that bindings to Result see it.
         this.Result = this.DataContext.Result;
         // Only Ok_TransferFinished counts as success. Any other result code gets the generic
         // error title and text.
         if (Result == CommandResult.Ok_TransferFinished)
         {
            TitleText = TranslationManager.Translate("WizardPdFwFinishedTitle");
            InfoText = TranslationManager.Translate("WizardPdFwFinishedDescriptionSuccesful");
         }
         else
         {
            TitleText = TranslationManager.Translate("WizardPdFwFinishedErrorAnyTitle");
            InfoText = TranslationManager.Translate("WizardPdFwFinishedDescriptionErrorAny");
         }
      }
   }
}

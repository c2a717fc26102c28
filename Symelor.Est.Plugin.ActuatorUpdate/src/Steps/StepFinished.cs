/*
 * Final step of the actuator update wizard: when it is shown, it reads the result stored in the
 * shared wizard data and publishes a translated success or error text through InfoText, which
 * notifies bound views.
 */
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ActuatorUpdate.Steps
{
    public class StepFinished : WizardStepBase<ActuatorUpdateData>
    {
        private string _InfoText;

        public string InfoText
        {
            get { return _InfoText; }
            set
            {
                _InfoText = value;
                Notify("InfoText");
            }
        }

        public StepFinished()
            : base(false, false, false, true)
        {
        }

        protected override void OnActivated()
        {
            if (DataContext.Result == CommandResult.Successful)
            {
                InfoText = TranslationManager.Translate("WizardUpdateActuatorFinishedDescriptionSuccessful");
            }
            else
            {
                // Every result other than Successful gets the same generic error text.
                InfoText = TranslationManager.Translate("WizardUpdateActuatorFinishedDescriptionErrorAny");
            }
        }
    }
}

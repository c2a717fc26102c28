/*
 * Shows the wizard's closing page. When the step is activated, it picks the translated title and
 * text from the update result stored in DataContext.
 */
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Steps
{
    public class StepFinished : WizardStepBase<FirmwareUpdateData>
    {
        #region private members

        private string _InfoText;
        private string _TitleText;
        #endregion

        /// <summary>
        /// Both texts raise change notifications through ChangeAndNotify, so the values set in
        /// OnActivated reach the page bound to them.
        /// </summary>
        public string InfoText
        {
            get
            {
                return _InfoText;
            }
            set
            {
                ChangeAndNotify(ref _InfoText, value, "InfoText");
            }
        }

        public string TitleText
        {
            get
            {
                return _TitleText;
            }
            set
            {
                ChangeAndNotify(ref _TitleText, value, "TitleText");
            }
        }

        public StepFinished() : base(false, false, false, true)
        {
        }

        protected override void OnActivated()
        {
            // Successful gets the success texts. LanguageUpdatedCanceled shares the generic error
            // title but has its own description. Any other UpdateResult value falls to the generic
            // error title and description.
            switch (DataContext.Result)
            {
                case UpdateResult.Successful:
                    TitleText = TranslationManager.Translate("WizardPd1364FwFinishedTitle");
                    InfoText = TranslationManager.Translate("WizardPd1364FwFinishedDescriptionSuccesful");
                    break;
                case UpdateResult.LanguageUpdatedCanceled:
                    TitleText = TranslationManager.Translate("WizardPd1364FwFinishedErrorAnyTitle");
                    InfoText = TranslationManager.Translate("WizardPd1364FwFinishedDescriptionErrorLanguageUpdate");
                    break;
                default:
                    TitleText = TranslationManager.Translate("WizardPd1364FwFinishedErrorAnyTitle");
                    InfoText = TranslationManager.Translate("WizardPd1364FwFinishedDescriptionErrorAny");
                    break;
            }
        }
    }
}

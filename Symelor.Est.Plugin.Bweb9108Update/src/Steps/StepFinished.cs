/*
 * Final wizard step, reached from the updating step once flashing reports Finished; Finish is its
 * only enabled action and it shows the firmware version the helper reports.
 */
namespace Symelor.Est.Plugin.Bweb9108Update.Steps
{
    using Symelor.Shared.Globalization.Translation;
    using Symelor.Shared.Wpf.Wizard;

    public class StepFinished : WizardStepBase<BWeb9108UpdateData>
    {
        private string _FirmwareVersionText;

        public string FirmwareVersionText
        {
            get
            {
                return _FirmwareVersionText;
            }
            set
            {
                if (FirmwareVersionText != value)
                {
                    _FirmwareVersionText = value;
                    Notify("FirmwareVersionText");
                }
            }
        }

        /// <summary>
        /// Back, Next and Abort are off, so nothing can lead back into the flashing step from here.
        /// </summary>
        public StepFinished()
            : base(canFinish: true, canAbort: false, canBack: false, canNext: false)
        {
        }

        protected override void OnActivated()
        {
#pragma warning disable 612
            // Unlike the choose-file step, the text is formatted even when the version is null or
            // empty, leaving an empty spot in the translated message.
            FirmwareVersionText = string.Format(TranslationManager.Translate("WizardUpdateBWebChooseFileActualFirmwareVersion"), Bweb9108UpdateHelper.GetSymelorVersionNo());
#pragma warning restore 612
        }
    }
}

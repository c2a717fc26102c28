using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.Bweb9108Update.Frame
{
    #region Classes

    /// <summary>
    /// The wizard's window: a WizardWindow with the view of each step.
    /// </summary>
    public partial class BWeb9108UpdateWindow : WizardWindow
    {
        #region Constructors

        public BWeb9108UpdateWindow()
        {
            InitializeComponent();
            Title = TranslationManager.Translate("TaskItemFirmwareUpdateBWeb9108");
        }

        #endregion
    }

    #endregion
}

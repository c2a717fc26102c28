/*
 * The window in which the BelreTix update wizard shows its steps; its layout comes from the XAML.
 */
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.BelreTixUpdate.Frame
{
    /// <summary>
    /// Interaction logic for BelreTixUpdateWindow.xaml
    /// </summary>
    public partial class BelreTixUpdateWindow : WizardWindow
    {
        public BelreTixUpdateWindow()
        {
            InitializeComponent();
        }
    }
}

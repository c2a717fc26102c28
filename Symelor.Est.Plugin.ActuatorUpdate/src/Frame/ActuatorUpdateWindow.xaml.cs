/*
 * The window in which this wizard shows its steps; its layout comes from the XAML.
 */
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ActuatorUpdate.Frame
{
    public partial class ActuatorUpdateWindow : WizardWindow
    {
        public ActuatorUpdateWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * The view of the wizard's last step; its content is defined in the XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ActuatorUpdate.Views
{
    public partial class StepFinishedView : UserControl
    {
        public StepFinishedView()
        {
            InitializeComponent();
        }
    }
}

/*
 * The view of the writing step; its content is defined in the XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ActuatorUpdate.Views
{
    public partial class StepWritingFilesView : UserControl
    {
        public StepWritingFilesView()
        {
            InitializeComponent();
        }
    }
}

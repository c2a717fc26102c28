using System.Windows.Controls;

namespace Symelor.Est.Plugin.BelreTixUpdate.Views
{
    /// <summary>
    /// Interaction logic for StepFinishedView.xaml
    /// </summary>
    public partial class StepFinishedView : UserControl
    {
        public StepFinishedView()
        {
            InitializeComponent();
        }
    }
}

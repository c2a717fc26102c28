using System.Windows.Controls;

namespace Symelor.Est.Plugin.BelreTixUpdate.Views
{
    /// <summary>
    /// Interaction logic for StepUpdatingView.xaml
    /// </summary>
    public partial class StepUpdatingView : UserControl
    {
        public StepUpdatingView()
        {
            InitializeComponent();
        }
    }
}

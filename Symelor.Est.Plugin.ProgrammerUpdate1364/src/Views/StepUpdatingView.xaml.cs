/*
 * A plain user control; its constructor just loads the layout from its XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Views
{
    public partial class StepUpdatingView : UserControl
    {
        public StepUpdatingView()
        {
            InitializeComponent();
        }
    }
}

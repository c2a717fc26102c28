/*
 * Code-behind for the updating step view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.Bweb9108Update.Views
{
    #region Classes

    public partial class StepUpdatingView : UserControl
    {
        #region Constructors

        public StepUpdatingView()
        {
            InitializeComponent();
        }

        #endregion
    }

    #endregion
}

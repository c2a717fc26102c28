/*
 * Code-behind for the finished step view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.Bweb9108Update.Views
{
    #region Classes

    public partial class StepFinishedView : UserControl
    {
        #region Constructors

        public StepFinishedView()
        {
            InitializeComponent();
        }

        #endregion
    }

    #endregion
}

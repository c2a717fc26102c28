/*
 * A user control whose constructor only builds its content from its XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Views
{
   public partial class StepUpdatingView : UserControl
   {
      public StepUpdatingView()
      {
         InitializeComponent();
      }
   }
}

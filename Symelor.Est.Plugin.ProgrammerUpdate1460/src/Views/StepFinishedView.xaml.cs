/*
 * A user control with no logic; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Views
{
   public partial class StepFinishedView : UserControl
   {
      public StepFinishedView()
      {
         InitializeComponent();
      }
   }
}

/*
 * A user control with no logic; its constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.DumpProgrammer.Views
{
	public partial class StepFinishedView : UserControl
	{
		public StepFinishedView()
		{
			InitializeComponent();
		}
	}
}

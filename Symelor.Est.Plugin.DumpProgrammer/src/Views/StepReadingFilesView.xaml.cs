/*
 * A user control whose constructor only builds its content from the XAML.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.DumpProgrammer.Views
{
	public partial class StepReadingFilesView : UserControl
	{
		public StepReadingFilesView()
		{
			InitializeComponent();
		}
	}
}

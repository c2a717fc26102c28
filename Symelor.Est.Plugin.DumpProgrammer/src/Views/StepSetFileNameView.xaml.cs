/*
 * A plain user control; its constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Symelor.Est.Plugin.DumpProgrammer.Views
{
	public partial class StepSetFileNameView : UserControl
	{
		public StepSetFileNameView()
		{
			InitializeComponent();
		}
	}
}

using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.DumpProgrammer.Frame
{
	/// <summary>
	/// The wizard's window: the frame and buttons come from WizardWindow, the XAML adds one view
	/// per step type.
	/// </summary>
	public partial class DumpProgrammerWindow : WizardWindow
	{
		public DumpProgrammerWindow()
		{
			InitializeComponent();
		}
	}
}

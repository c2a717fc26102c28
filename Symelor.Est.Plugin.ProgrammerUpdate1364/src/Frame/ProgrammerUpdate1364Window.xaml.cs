using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Frame
{
    /// <summary>
    /// The wizard's window: the frame of <see cref="WizardWindow"/> with one view per step.
    /// </summary>
    public partial class ProgrammerUpdate1364Window : WizardWindow
    {
        public ProgrammerUpdate1364Window()
        {
            InitializeComponent();
        }
    }
}

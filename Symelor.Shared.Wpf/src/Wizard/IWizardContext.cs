using System.Windows;

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// A wizard that can be started from a task; Start returns when its window has closed.
    /// </summary>
    public interface IWizardContext : IWizardNavigator
    {
        void Start(Window owner);
    }
}

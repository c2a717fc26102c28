using System.ComponentModel;

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// A page of a wizard. The window's buttons follow the four Can properties.
    /// </summary>
    public interface IWizardStep : INotifyPropertyChanged
    {
        bool CanNext { get; }

        bool CanBack { get; }

        bool CanFinish { get; }

        bool CanCancel { get; }

        /// <summary>
        /// Called on the current step when the wizard closes, however it closes.
        /// </summary>
        void OnClosing();
    }
}

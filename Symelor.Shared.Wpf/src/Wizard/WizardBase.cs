using System;
using System.ComponentModel;
using System.Windows;

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// A wizard shown in its own modal window. Only Start and the window handling live here; the
    /// steps and the navigation are in <see cref="WizardNavigatorBase{T}"/>. The window's
    /// DataContext is the wizard.
    /// </summary>
    public abstract class WizardBase<T> : WizardNavigatorBase<T>, IWizardContext where T : class, new()
    {
        #region Fields

        private Window _Window;
        private bool _IsClosingByWizard;

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the wizard and returns when its window has closed, after the current step's
        /// OnClosing and the wizard's OnWizardClosed.
        /// </summary>
        public void Start(Window owner)
        {
            Begin();

            // A step may already have ended the wizard while it was activated.
            if (!IsClosed)
            {
                var window = GetWizardWindow();
                window.Owner = owner;
                window.DataContext = this;
                window.Closing += OnWindowClosing;
                _Window = window;
                window.ShowDialog();
                _Window = null;
            }

            End();
        }

        #endregion

        #region Protected Methods

        protected abstract Window GetWizardWindow();

        protected override void Close()
        {
            var window = _Window;

            if (window == null)
            {
                base.Close();
            }
            else
            {
                _IsClosingByWizard = true;
                window.Dispatcher.Invoke(new Action(window.Close));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The window's own close button counts as Cancel, so it is refused while the step allows
        /// neither cancelling nor finishing.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!_IsClosingByWizard && CurrentStep != null && !CurrentStep.CanCancel && !CurrentStep.CanFinish)
            {
                e.Cancel = true;
            }
        }

        #endregion
    }
}

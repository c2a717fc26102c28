using System.ComponentModel;
using System.Runtime.CompilerServices;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// Base of a wizard step working on the wizard's data of type T. It holds no WPF type, so a
    /// step's logic can be created and driven without a window; its view binds to its properties.
    /// </summary>
    public abstract class WizardStepBase<T> : IWizardStep where T : class, new()
    {
        #region Fields

        private bool _CanNext;
        private bool _CanBack;
        private bool _CanCancel;
        private bool _CanFinish;
        private WizardNavigatorBase<T> _Wizard;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Every button is enabled until the step says otherwise.
        /// </summary>
        protected WizardStepBase()
            : this(true, true, true, true)
        {
        }

        protected WizardStepBase(bool canNext, bool canBack, bool canAbort, bool canFinish)
        {
            _CanNext = canNext;
            _CanBack = canBack;
            _CanCancel = canAbort;
            _CanFinish = canFinish;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The wizard's data, shared by all its steps. Set when the step is added.
        /// </summary>
        public T DataContext { get; private set; }

        /// <summary>
        /// The wizard the step was added to.
        /// </summary>
        public IWizardNavigator WizardContext
        {
            get { return _Wizard; }
        }

        public virtual bool CanNext
        {
            get { return _CanNext; }
            set { PropertyChanged.ChangeAndNotify(ref _CanNext, value, this, "CanNext"); }
        }

        public virtual bool CanBack
        {
            get { return _CanBack; }
            set { PropertyChanged.ChangeAndNotify(ref _CanBack, value, this, "CanBack"); }
        }

        public virtual bool CanFinish
        {
            get { return _CanFinish; }
            set { PropertyChanged.ChangeAndNotify(ref _CanFinish, value, this, "CanFinish"); }
        }

        public virtual bool CanCancel
        {
            get { return _CanCancel; }
            set { PropertyChanged.ChangeAndNotify(ref _CanCancel, value, this, "CanCancel"); }
        }

        #endregion

        #region Public Methods

        public virtual void OnClosing()
        {
        }

        #endregion

        #region Protected Methods

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Called when Next is pressed; null keeps the wizard on this step.
        /// </summary>
        protected virtual IWizardStep OnNext()
        {
            return GetNextStep();
        }

        /// <summary>
        /// The step added after this one, or null for the last one.
        /// </summary>
        protected virtual IWizardStep GetNextStep()
        {
            return _Wizard.GetStepAfter(this);
        }

        protected void Cancel()
        {
            WizardContext.CancelWizard();
        }

        protected void Notify([CallerMemberName] string propertyName = null)
        {
            PropertyChanged.Notify(this, propertyName);
        }

        protected bool ChangeAndNotify<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            return PropertyChanged.ChangeAndNotify(ref field, value, this, propertyName);
        }

        #endregion

        #region Internal Methods

        internal void Attach(WizardNavigatorBase<T> wizard)
        {
            _Wizard = wizard;
            DataContext = wizard.DataContext;
        }

        internal void Activate()
        {
            OnActivated();
        }

        internal void Deactivate()
        {
            OnDeactivated();
        }

        internal IWizardStep Next()
        {
            return OnNext();
        }

        #endregion
    }
}

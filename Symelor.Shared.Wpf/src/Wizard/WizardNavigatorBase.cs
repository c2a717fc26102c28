using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// The steps and the navigation of a wizard: Back, Next, Finish and Cancel. It holds no WPF
    /// type, so a wizard can be driven without a window; <see cref="WizardBase{T}"/> adds the
    /// window, whose buttons bind to the texts, the commands and CurrentStep.
    /// </summary>
    public abstract class WizardNavigatorBase<T> : IWizardNavigator, INotifyPropertyChanged where T : class, new()
    {
        #region Fields

        private readonly List<WizardStepBase<T>> _Steps = new List<WizardStepBase<T>>();

        /// <summary>
        /// The steps left, latest on top; Back returns to them.
        /// </summary>
        private readonly Stack<WizardStepBase<T>> _History = new Stack<WizardStepBase<T>>();

        private WizardStepBase<T> _CurrentStep;
        private string _BackText;
        private string _NextText;
        private string _FinishText;
        private string _CancelText;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// The data exists before the derived constructor runs, which fills it.
        /// </summary>
        protected WizardNavigatorBase()
        {
            DataContext = new T();
            BackCommand = new CommandHandler(Back);
            NextCommand = new CommandHandler(Next);
            FinishCommand = new CommandHandler(Finish);
            CancelCommand = new CommandHandler(Cancel);
        }

        #endregion

        #region Properties

        public T DataContext { get; private set; }

        public IWizardStep CurrentStep
        {
            get { return _CurrentStep; }
        }

        public bool IsClosed { get; private set; }

        public string BackText
        {
            get { return _BackText; }
            set { PropertyChanged.ChangeAndNotify(ref _BackText, value, this, "BackText"); }
        }

        public string NextText
        {
            get { return _NextText; }
            set { PropertyChanged.ChangeAndNotify(ref _NextText, value, this, "NextText"); }
        }

        public string FinishText
        {
            get { return _FinishText; }
            set { PropertyChanged.ChangeAndNotify(ref _FinishText, value, this, "FinishText"); }
        }

        public string CancelText
        {
            get { return _CancelText; }
            set { PropertyChanged.ChangeAndNotify(ref _CancelText, value, this, "CancelText"); }
        }

        public ICommand BackCommand { get; private set; }

        public ICommand NextCommand { get; private set; }

        public ICommand FinishCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the steps and shows the initial one.
        /// </summary>
        public void Begin()
        {
            OnAddSteps();
            SetCurrentStep(GetInitialStep());
        }

        /// <summary>
        /// Returns to the step left last, if the current step allows it.
        /// </summary>
        public void Back()
        {
            if (_CurrentStep != null && _CurrentStep.CanBack && _History.Count > 0)
            {
                ChangeStep(_History.Pop());
            }
        }

        /// <summary>
        /// Asks the current step for the next one; a step that answers null stays.
        /// </summary>
        public void Next()
        {
            if (_CurrentStep != null && _CurrentStep.CanNext)
            {
                SetCurrentStep(_CurrentStep.Next());
            }
        }

        public void Finish()
        {
            if (_CurrentStep != null && _CurrentStep.CanFinish)
            {
                Close();
            }
        }

        /// <summary>
        /// The Cancel button: ends the wizard if the current step allows it.
        /// </summary>
        public void Cancel()
        {
            if (_CurrentStep == null || _CurrentStep.CanCancel)
            {
                Close();
            }
        }

        public void CancelWizard()
        {
            Close();
        }

        public void SetCurrentStep(IWizardStep step)
        {
            var nextStep = step as WizardStepBase<T>;

            if (nextStep != null && nextStep != _CurrentStep && !IsClosed)
            {
                if (_CurrentStep != null)
                {
                    _History.Push(_CurrentStep);
                }

                ChangeStep(nextStep);
            }
        }

        public TStep GetStep<TStep>() where TStep : IWizardStep
        {
            return _Steps.OfType<TStep>().FirstOrDefault();
        }

        #endregion

        #region Protected Methods

        protected abstract void OnAddSteps();

        protected void AddStep(WizardStepBase<T> step)
        {
            step.Attach(this);
            _Steps.Add(step);
        }

        /// <summary>
        /// The first added step unless the wizard says otherwise.
        /// </summary>
        protected virtual IWizardStep GetInitialStep()
        {
            return _Steps.FirstOrDefault();
        }

        protected virtual void OnWizardClosed()
        {
        }

        /// <summary>
        /// Ends the wizard at once; a wizard with a window closes the window instead and ends when
        /// it has closed.
        /// </summary>
        protected virtual void Close()
        {
            End();
        }

        /// <summary>
        /// Closes the current step and then the wizard, once.
        /// </summary>
        protected void End()
        {
            if (!IsClosed)
            {
                IsClosed = true;

                if (_CurrentStep != null)
                {
                    _CurrentStep.OnClosing();
                    _CurrentStep.Deactivate();
                }

                OnWizardClosed();
            }
        }

        #endregion

        #region Internal Methods

        internal IWizardStep GetStepAfter(WizardStepBase<T> step)
        {
            var index = _Steps.IndexOf(step);

            return index >= 0 && index + 1 < _Steps.Count ? _Steps[index + 1] : null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// CurrentStep is the new step before it is activated, so a step that moves on while being
        /// activated leaves the wizard on the step it moved to.
        /// </summary>
        private void ChangeStep(WizardStepBase<T> step)
        {
            if (_CurrentStep != null)
            {
                _CurrentStep.Deactivate();
            }

            _CurrentStep = step;
            PropertyChanged.Notify(this, "CurrentStep");
            step.Activate();
        }

        #endregion
    }
}

namespace Symelor.Shared.Wpf.Wizard
{
    /// <summary>
    /// What a step may ask of its wizard. It holds no WPF type, so steps run without a window.
    /// </summary>
    public interface IWizardNavigator
    {
        /// <summary>
        /// Ends the wizard at once, whatever the current step allows.
        /// </summary>
        void CancelWizard();

        /// <summary>
        /// Leaves the current step and shows the given one; Back returns to the step left.
        /// </summary>
        void SetCurrentStep(IWizardStep step);

        /// <summary>
        /// The first added step of the given type, or null.
        /// </summary>
        TStep GetStep<TStep>() where TStep : IWizardStep;
    }
}

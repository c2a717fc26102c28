/*
 * Turns a count of completed steps into a progress value on the scale of EstimatedSteps. Setting
 * CurrentStep or EffectiveSteps recalculates. Once EffectiveSteps is positive, steps are scaled by
 * EstimatedSteps / EffectiveSteps. The recalculation never lowers CurrentProgress and caps it at
 * EstimatedSteps.
 */
namespace Symelor.Shared.Communication.BatchProcessing
{
    internal class ProgressCalculator
    {
        #region Fields
        private int _effectiveSteps;
        private int _currentStep;
        #endregion


        #region Properties
        public int EstimatedSteps { get; set; }
        public int EffectiveSteps
        {
            get { return _effectiveSteps; }
            set
            {
                _effectiveSteps = value;
                Calculate();
            }
        }
        public int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                Calculate();
            }
        }
        /// <summary>
        /// EstimatedSteps / EffectiveSteps, or 1.0 while EffectiveSteps is zero or negative.
        /// </summary>
        public double ProgressMultiplier { get; set; }
        public int CurrentProgress { get; set; }
        #endregion


        #region Construction
        /// <summary>
        /// EstimatedSteps is set first because the two setters after it already recalculate.
        /// EffectiveSteps stays -1, and so the multiplier 1.0, until the first UpdateProgress.
        /// </summary>
        public ProgressCalculator(int estimatedSteps)
        {
            EstimatedSteps = estimatedSteps;
            EffectiveSteps = -1;
            ProgressMultiplier = 1.0;
            CurrentStep = 0;
        }
        #endregion


        #region Methods
        public override string ToString()
        {
            return string.Format("ProgressCalculator: EstimatedSteps: {0}, EffectiveSteps: {1}, Multiplier: {2}, CurrentStep: {3}, CurrentProgress: {4}", EstimatedSteps, EffectiveSteps, ProgressMultiplier, CurrentStep, CurrentProgress);
        }

        /// <summary>
        /// Assigning CurrentStep triggers one more recalculation.
        /// </summary>
        internal void SetToFinished()
        {
            CurrentStep = EstimatedSteps;
        }

        /// <summary>
        /// Example with Estimated 3 and Effective 6: the multiplier is 0.5, and CurrentStep 3 gives
        /// (int)1.5 = 1. With Estimated 2 and Effective 2, CurrentStep 3 gives 3, which is capped
        /// at 2. A result lower than the current progress is ignored, so progress does not move
        /// back.
        /// </summary>
        private void Calculate()
        {
            if (EffectiveSteps > 0)
            {
                ProgressMultiplier = EstimatedSteps / (double)EffectiveSteps;
            }
            else
            {
                ProgressMultiplier = 1.0;
            }

            var progress = (int)(CurrentStep * ProgressMultiplier);

            if (CurrentProgress < progress)
            {
                CurrentProgress = progress;
            }

            if (CurrentProgress > EstimatedSteps)
            {
                CurrentProgress = EstimatedSteps;
            }
        }
        #endregion
    }
}

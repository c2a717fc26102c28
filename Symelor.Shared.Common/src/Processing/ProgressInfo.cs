namespace Symelor.Shared.Common.Processing
{
    /// <summary>
    /// Progress of a process: CurrentProgress of EstimatedSteps steps done.
    /// </summary>
    public class ProgressInfo
    {
        public ProgressInfo(int estimatedSteps, int currentProgress)
        {
            EstimatedSteps = estimatedSteps;
            CurrentProgress = currentProgress;
        }

        public int EstimatedSteps { get; private set; }

        public int CurrentProgress { get; private set; }

        /// <summary>
        /// Percent done, 0 to 100: 3 of 12 steps gives 25; no estimated steps give 0.
        /// </summary>
        public int Progress
        {
            get { return EstimatedSteps > 0 ? (int)(CurrentProgress * 100L / EstimatedSteps) : 0; }
        }

        public override string ToString()
        {
            return string.Format("{0}/{1} ({2}%)", CurrentProgress, EstimatedSteps, Progress);
        }
    }
}

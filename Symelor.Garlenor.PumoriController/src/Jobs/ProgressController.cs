using System;

namespace Symelor.Garlenor.PumoriController.Jobs
{
	/// <summary>
	/// Turns performed steps into a progress value from 0 to 100. A total of -1 means unknown:
	/// then each step counts one percent.
	/// </summary>
	internal class ProgressController
	{
		private int CurrentStep { get; set; }

		public int TotalSteps { get; set; }

		public int Progress
		{
			get
			{
				if (TotalSteps > 0)
				{
					return Math.Min(100, CurrentStep * 100 / TotalSteps);
				}

				return Math.Min(100, CurrentStep);
			}
		}

		public ProgressController(int totalSteps)
		{
			TotalSteps = totalSteps;
			CurrentStep = 0;
		}

		public void PerformStep()
		{
			CurrentStep++;
		}
	}
}

/*
 * Extends the fitter-finish counters with the current step's name and index and the total step
 * count. All of them are freely settable, and nothing ties the index to StepCount.
 */
namespace TelveRio.Core
{
	public class FHAfterExecutingEventArgs : FHFitterFinishEventArgs
	{
		private string currentStepName;

		private int currentStepIndex;

		private int stepCount;

		public string CurrentStepName
		{
			get
			{
				return this.currentStepName;
			}
			set
			{
				this.currentStepName = value;
			}
		}

		public int CurrentStepIndex
		{
			get
			{
				return this.currentStepIndex;
			}
			set
			{
				this.currentStepIndex = value;
			}
		}

		public int StepCount
		{
			get
			{
				return this.stepCount;
			}
			set
			{
				this.stepCount = value;
			}
		}

		public FHAfterExecutingEventArgs()
		{
		}
	}
}

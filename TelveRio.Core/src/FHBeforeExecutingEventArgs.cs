/*
 * Extends the fitter-finish counters with the current step's name and index, the total step count
 * and an IgnoreWarnings flag. Every field is a plain settable value without validation.
 */
namespace TelveRio.Core
{
	public class FHBeforeExecutingEventArgs : FHFitterFinishEventArgs
	{
		private string currentStepName;

		private int currentStepIndex;

		private int stepCount;

		/// <summary>
		/// IgnoreWarnings starts false and stays false unless a handler sets it.
		/// </summary>
		private bool ignoreWarnings = false;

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

		public bool IgnoreWarnings
		{
			get
			{
				return this.ignoreWarnings;
			}
			set
			{
				this.ignoreWarnings = value;
			}
		}

		public FHBeforeExecutingEventArgs()
		{
		}
	}
}

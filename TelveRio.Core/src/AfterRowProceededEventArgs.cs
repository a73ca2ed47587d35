/*
 * Carries per-row progress for one step as a mutable event payload. It holds the step's name and
 * index, the read, write and fitter row counts, the Fitter and adapter in use, and a Cancel flag.
 * Every value is a plain field behind a get/set pair with no checks, so negative counts or null
 * references are accepted as given.
 */
using System;

namespace TelveRio.Core
{
	public class AfterRowProceededEventArgs : EventArgs
	{
		private string currentStepName = string.Empty;

		private int currentStepIndex = 0;

		private int currentReadRows = 0;

		private int currentWriteRows = 0;

		private int currentFitterRows = 0;

		private Fitter fitter = null;

		private TelveRio.Core.Adapter.BaseAdapter adapter = null;

		/// <summary>
		/// Cancel starts false. The args object is a reference passed to each handler, so a value a
		/// handler sets stays visible to the code that raised the event.
		/// </summary>
		private bool cancel = false;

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

		public int CurrentReadRows
		{
			get
			{
				return this.currentReadRows;
			}
			set
			{
				this.currentReadRows = value;
			}
		}

		public int CurrentWriteRows
		{
			get
			{
				return this.currentWriteRows;
			}
			set
			{
				this.currentWriteRows = value;
			}
		}

		public int CurrentFitterRows
		{
			get
			{
				return this.currentFitterRows;
			}
			set
			{
				this.currentFitterRows = value;
			}
		}

		public Fitter Fitter
		{
			get
			{
				return this.fitter;
			}
			set
			{
				this.fitter = value;
			}
		}

		public TelveRio.Core.Adapter.BaseAdapter Adapter
		{
			get
			{
				return this.adapter;
			}
			set
			{
				this.adapter = value;
			}
		}

		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}

		public AfterRowProceededEventArgs()
		{
		}
	}
}

/*
 * Holds end-of-fitter statistics as settable integer counters. Rows, warnings and errors are each
 * split into IN, OUT and Fitter, with separate aggregate row counts for IN and OUT and an exit
 * code value. Counters start at zero and have no range checks.
 */
using System;

namespace TelveRio.Core
{
	/// <summary>
	/// The fh finish fitter event args.
	/// </summary>
	public class FHFitterFinishEventArgs : EventArgs
	{
		/// <summary>
		/// Starts at int.MinValue, the same value FHStopHeaterException uses as its ChangeExitCode
		/// default (-2147483648). Code comparing against int.MinValue can therefore tell whether
		/// anything assigned a real code.
		/// </summary>
		private int changeExitCode = int.MinValue;

		private int rowsIn = 0;

		private int rowsOut = 0;

		private int rowsFitter = 0;

		/// <summary>
		/// The aggregate counters are separate from rowsIn and rowsOut, and nothing here keeps the
		/// two pairs in step.
		/// </summary>
		private int aggregateRowsIn = 0;

		private int aggregateRowsOut = 0;

		private int warningsIn = 0;

		private int warningsOut = 0;

		private int warningsFitter = 0;

		/// <summary>
		/// The error counters mirror the warning counters' IN/OUT/Fitter split.
		/// </summary>
		private int errorsIn = 0;

		private int errorsOut = 0;

		private int errorsFitter = 0;

		public int ChangeExitCode
		{
			get
			{
				return this.changeExitCode;
			}
			set
			{
				this.changeExitCode = value;
			}
		}

		public int RowsIN
		{
			get
			{
				return this.rowsIn;
			}
			set
			{
				this.rowsIn = value;
			}
		}

		public int RowsOUT
		{
			get
			{
				return this.rowsOut;
			}
			set
			{
				this.rowsOut = value;
			}
		}

		public int RowsFitter
		{
			get
			{
				return this.rowsFitter;
			}
			set
			{
				this.rowsFitter = value;
			}
		}

		public int AggregateRowsIN
		{
			get
			{
				return this.aggregateRowsIn;
			}
			set
			{
				this.aggregateRowsIn = value;
			}
		}

		public int AggregateRowsOUT
		{
			get
			{
				return this.aggregateRowsOut;
			}
			set
			{
				this.aggregateRowsOut = value;
			}
		}

		public int WarningsIN
		{
			get
			{
				return this.warningsIn;
			}
			set
			{
				this.warningsIn = value;
			}
		}

		public int WarningsOUT
		{
			get
			{
				return this.warningsOut;
			}
			set
			{
				this.warningsOut = value;
			}
		}

		public int WarningsFitter
		{
			get
			{
				return this.warningsFitter;
			}
			set
			{
				this.warningsFitter = value;
			}
		}

		public int ErrorsIN
		{
			get
			{
				return this.errorsIn;
			}
			set
			{
				this.errorsIn = value;
			}
		}

		public int ErrorsOUT
		{
			get
			{
				return this.errorsOut;
			}
			set
			{
				this.errorsOut = value;
			}
		}

		public int ErrorsFitter
		{
			get
			{
				return this.errorsFitter;
			}
			set
			{
				this.errorsFitter = value;
			}
		}

		public FHFitterFinishEventArgs()
		{
		}
	}
}

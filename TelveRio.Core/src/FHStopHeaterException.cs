/*
 * An exception carrying an exit code, whose default -2147483648 equals int.MinValue and matches
 * the field's initial value.
 */
using System;

namespace TelveRio.Core
{
	public class FHStopHeaterException : Exception
	{
		private int changeExitCode = int.MinValue;
		public int ChangeExitCode
		{
			get
			{
				return this.changeExitCode;
			}
		}
		public FHStopHeaterException(string message, int changeExitCode = -2147483648) : base(message)
		{
			this.changeExitCode = changeExitCode;
		}
	}
}

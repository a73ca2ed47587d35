/*
 * Event data that carries a single DataType, fixed in the constructor and read-only afterwards.
 */
using System;

namespace TelveRio.Core.Controls
{
	public class TestDataTypeChangedEventArgs : EventArgs
	{
		private DataType dataType;

		public TestDataTypeChangedEventArgs(DataType dataType)
		{
			this.dataType = dataType;
		}

		public DataType DataType
		{
			get { return this.dataType; }
		}
	}
}

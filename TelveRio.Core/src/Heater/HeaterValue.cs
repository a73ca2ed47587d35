using System;
using System.Collections.Generic;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// One in or out value of a heater, fed through one pipe. The data type follows the heater's
	/// DataTypeIN or DataTypeOUT, and the format comes from the flow's write adapter.
	/// </summary>
	public class HeaterValue : RowValue
	{
		private Guid m_PipeID = Guid.Empty;

		public HeaterValue(BaseHeater heater, ValueDirection direction, Guid pipeID)
		{
			// Direction before Heater, so the data type is taken from the heater.
			m_Direction = direction;
			this.Heater = heater;
			m_PipeID = pipeID;
		}

		/// <summary>
		/// ID of the pipe that feeds this value; Guid.Empty when no pipe is given.
		/// </summary>
		public Guid PipeID
		{
			get { return m_PipeID; }
		}
	}
}

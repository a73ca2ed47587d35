using System;
using System.Collections.Generic;

namespace TelveRio.Core.Heater
{
	public class HeaterValue : RowValue
	{
	}

	public class HeaterValues : List<HeaterValue>
	{
		private BaseHeater m_Heater;

		public HeaterValues(int count, ValueDirection direction)
		{
		}

		public BaseHeater Heater
		{
			get { return m_Heater; }
			set { m_Heater = value; }
		}
	}
}

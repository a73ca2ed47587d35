using System;
using System.Collections.Generic;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// The in or out values of a heater, one for each pipe. A value is created on first access
	/// through its pipe, so the list holds the inputs in the order the pipes are resolved.
	/// </summary>
	public class HeaterValues : List<HeaterValue>
	{
		private BaseHeater m_Heater;
		private ValueDirection m_Direction;

		public HeaterValues(int count, ValueDirection direction)
			: base(count)
		{
			m_Direction = direction;
		}

		public BaseHeater Heater
		{
			get { return m_Heater; }
			set { m_Heater = value; }
		}

		public ValueDirection Direction
		{
			get { return m_Direction; }
		}

		/// <summary>
		/// Value of the pipe; a null pipe stands for the heater's own value without pipe.
		/// </summary>
		public HeaterValue this[Pipe pipe]
		{
			get
			{
				if (pipe == null)
					return this[Guid.Empty];
				return this[pipe.ID];
			}
		}

		/// <summary>
		/// Value at the position; while the heater has set none there (e.g. for a null input), an
		/// empty value that is not part of the list.
		/// </summary>
		public new HeaterValue this[int index]
		{
			get { return index < Count ? base[index] : CreateDummyHeaterValue(); }
		}

		public HeaterValue this[Guid pipeID]
		{
			get
			{
				foreach (HeaterValue hv in this)
				{
					if (hv.PipeID == pipeID)
						return hv;
				}
				HeaterValue value = new HeaterValue(m_Heater, m_Direction, pipeID);
				this.Add(value);
				return value;
			}
		}

		/// <summary>
		/// A value of this heater and direction that is not part of the list, used to convert
		/// other values with the heater's formats.
		/// </summary>
		public HeaterValue CreateDummyHeaterValue()
		{
			return new HeaterValue(m_Heater, m_Direction, Guid.Empty);
		}
	}
}

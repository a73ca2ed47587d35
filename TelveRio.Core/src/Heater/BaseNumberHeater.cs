using System.Drawing;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Base class for the number heaters: decimal in and out.
	/// </summary>
	public abstract class BaseNumberHeater : BaseHeater
	{
		public BaseNumberHeater()
		{
			m_BackColor = Color.Blue;
			m_HeaterCategory = HeaterCategory.Number;
			m_DataTypeIN = DataType.Decimal;
			m_DataTypeOUT = DataType.Decimal;
		}
	}
}

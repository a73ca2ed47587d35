using System.Drawing;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Base class for the heaters that control the flow or the run.
	/// </summary>
	public abstract class BaseControlHeater : BaseHeater
	{
		public BaseControlHeater()
		{
			m_BackColor = Color.Orange;
			m_HeaterCategory = HeaterCategory.Control;
		}
	}
}

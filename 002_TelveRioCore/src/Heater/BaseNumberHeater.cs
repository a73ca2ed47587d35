namespace TelveRio.Core.Heater
{
	public abstract class BaseNumberHeater : BaseHeater
	{
	}
}

namespace TelveRio.Core.Heater
{
	public abstract class BaseControlHeater : BaseHeater
	{
	}
}

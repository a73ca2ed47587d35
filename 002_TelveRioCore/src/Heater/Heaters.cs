using System;
using System.Collections.Generic;

namespace TelveRio.Core.Heater
{
	public class Heaters : List<BaseHeater>
	{
	}
}

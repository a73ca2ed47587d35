using System;
using System.Drawing;

namespace TelveRio.Core.Heater
{
    public abstract class BaseDateTimeHeaters : BaseHeater
    {
        public BaseDateTimeHeaters()
        {
            m_BackColor = Color.Green;
            m_HeaterCategory = HeaterCategory.DateTime;
            m_MultiIN = false;
            m_DataTypeIN = DataType.DateTime;
            m_DataTypeOUT = DataType.DateTime;
        }
    }
}

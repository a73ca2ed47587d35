using System.Drawing;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Base class for heaters which have no in value fields.
    /// </summary>
    public abstract class BaseCommonHeaters : BaseHeater
    {
        /// <summary>
        /// Initialize all variables needed for all common heaters.
        /// </summary>
        public BaseCommonHeaters()
        {
            // Dark red background marks the common category in the designer.
            m_BackColor = Color.FromArgb(128, 00, 00);
            m_HeaterCategory = HeaterCategory.Common;
            m_MultiIN = false; // Only one connection is allowed at the input
        }
    }
}

/*
 * Outputs DBNull.Value on every DoWork call and takes no inputs.
 */
using TelveRio.Core.Adapter;
using System;

namespace TelveRio.Core.Heater
{
    public class HNull : BaseCommonHeaters
    {
        public HNull()
        {
            this.m_DisplayName = "Null";
            this.m_InValuesCount = 0;
            this.m_MultiIN = false;
            this.m_Image = BaseHeater.LoadBitmapResource("Null.bmp");
        }
        public override int HelpFile {
            get {
                return 1069;
            }
        }
        public override void DoWork(Pipe pipe)
        {
            this.OutValues[pipe].Value = System.DBNull.Value;
            base.DoWork(pipe);
        }
    }
}

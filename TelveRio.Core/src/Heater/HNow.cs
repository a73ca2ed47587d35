using System;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the current date and time; it has no input.
    /// </summary>
    public class HNow : BaseDateTimeHeaters
    {
        public HNow()
        {
            m_DisplayName = "Now";
            m_Image = LoadBitmapResource("Now.bmp");
            m_InValuesCount = 0;
        }

        public override int HelpFile
        {
            get { return 1089; }
        }

        public override void DoWork(Pipe pipe)
        {
            OutValues[pipe].Value = DateTime.Now;
            base.DoWork(pipe);
        }
    }
}

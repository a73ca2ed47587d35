namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the minute of the input date as an integer.
    /// </summary>
    public class HMinute : BaseDateTimeHeaters
    {
        public HMinute()
        {
            m_DisplayName = "Minute";
            m_Image = LoadBitmapResource("Minute.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1094; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Minute);
        }
    }
}

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the month of the input date as an integer.
    /// </summary>
    public class HMonth : BaseDateTimeHeaters
    {
        public HMonth()
        {
            m_DisplayName = "Month";
            m_Image = LoadBitmapResource("Month.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1091; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Month);
        }
    }
}

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the day of the input date as an integer.
    /// </summary>
    public class HDay : BaseDateTimeHeaters
    {
        public HDay()
        {
            m_DisplayName = "Day";
            m_Image = LoadBitmapResource("Day.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1092; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Day);
        }
    }
}

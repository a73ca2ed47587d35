namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the year of the input date as an integer.
    /// </summary>
    public class HYear : BaseDateTimeHeaters
    {
        public HYear()
        {
            m_DisplayName = "Year";
            m_Image = LoadBitmapResource("Year.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1090; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Year);
        }
    }
}

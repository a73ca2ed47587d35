namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the second of the input date as an integer.
    /// </summary>
    public class HSecond : BaseDateTimeHeaters
    {
        public HSecond()
        {
            m_DisplayName = "Second";
            m_Image = LoadBitmapResource("Second.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1095; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Second);
        }
    }
}

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the hour of the input date as an integer.
    /// </summary>
    public class HHour : BaseDateTimeHeaters
    {
        public HHour()
        {
            m_DisplayName = "Hour";
            m_Image = LoadBitmapResource("Hour.bmp");
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1093; }
        }

        public override void DoWork(Pipe pipe)
        {
            DoWorkDatePart(pipe, dt => dt.Hour);
        }
    }
}

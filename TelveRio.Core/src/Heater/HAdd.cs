/*
 * Shifts the first input date by a number of units of the chosen interval and writes the result to
 * the output. DoWork reads the date with GetInDateTime(0), replaces parameters in Value and parses
 * it as a decimal with the write adapter's format. A text that is not a number raises a warning
 * and writes no output, and with no date the work is skipped, but base.DoWork runs in every case.
 * LoadXML and SaveXML keep Interval and Value in child nodes, and ShowProperties opens
 * frmDateTimeAdd.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Adds Value units of Interval to the input date; a negative value goes back. Years and
    /// months take whole numbers only.
    /// </summary>
    public class HAdd : BaseDateTimeHeaters
    {
        /// <summary>
        /// Together with the Value "1" below, a new heater adds one day.
        /// </summary>
        private DateTimeInterval m_Interval = DateTimeInterval.Day;
        private string m_Value = "1";

        public HAdd()
        {
            m_DisplayName = "Add";
            m_Image = LoadBitmapResource("Add.bmp");
        }

        public override int HelpFile
        {
            get { return 1096; }
        }

        public DateTimeInterval Interval
        {
            get { return m_Interval; }
            set { m_Interval = value; }
        }

        /// <summary>
        /// Number of units as text; may hold parameters.
        /// </summary>
        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override void DoWork(Pipe pipe)
        {
            object dt = GetInDateTime(0);
            if (dt != null)
            {
                string text = ReplaceParameter(Value);
                // The dummy heater value only serves to parse the text into a decimal, and null
                // means the text is not a number.
                object number = InValues.CreateDummyHeaterValue().GetTypedValue(DataType.Decimal, FlowObject.DefinitionWrite.Adapter.DataTypeFormat, text);
                if (number == null)
                {
                    RaiseWarning_NoValidNumber(text);
                }
                else
                {
                    DateTime date = (DateTime)dt;
                    decimal n = Convert.ToDecimal(number);
                    switch (Interval)
                    {
                        case DateTimeInterval.Year:
                            // Convert.ToInt32 rounds to the nearest whole number, with halves
                            // going to the even number. For example, 1.5 years adds 2, 2.5 adds 2,
                            // and -0.5 adds 0.
                            date = date.AddYears(Convert.ToInt32(n));
                            break;
                        case DateTimeInterval.Month:
                            // AddMonths keeps the day where it can and clips it to the month's
                            // end. For example, 31.01. plus 1 month gives 28.02., or 29.02. in a
                            // leap year.
                            date = date.AddMonths(Convert.ToInt32(n));
                            break;
                        case DateTimeInterval.Day:
                            // Days, hours, minutes and seconds take fractions. For example, 1.5
                            // days adds 36 hours.
                            date = date.AddDays(Convert.ToDouble(n));
                            break;
                        case DateTimeInterval.Hour:
                            date = date.AddHours(Convert.ToDouble(n));
                            break;
                        case DateTimeInterval.Minute:
                            date = date.AddMinutes(Convert.ToDouble(n));
                            break;
                        // Seconds, and any other Interval value, land here.
                        default:
                            date = date.AddSeconds(Convert.ToDouble(n));
                            break;
                    }
                    // A result outside DateTime's range makes the Add call throw
                    // ArgumentOutOfRangeException before this line is reached.
                    OutValues[pipe].Value = date;
                }
            }
            // Runs whether or not an output was written.
            base.DoWork(pipe);
        }

        public override DialogResult ShowProperties()
        {
            frmDateTimeAdd frm = new frmDateTimeAdd();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Control.MousePosition);
            return frm.ShowDialog();
        }

        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (CurrentNode != null)
            {
                XmlNode xml = CurrentNode.SelectSingleNode("Interval");
                // A missing node keeps the current Interval as the default, so on a new heater it
                // loads as Day.
                Interval = (DateTimeInterval)GetNodeValueEnum(xml, typeof(DateTimeInterval), (int)Interval);
                xml = CurrentNode.SelectSingleNode("Value");
                Value = GetNodeValueString(xml, Value);
            }
        }

        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode != null)
            {
                XmlNode xml = CreateNode("Interval", Interval.ToString());
                CurrentNode.AppendChild(xml);
                xml = CreateNode("Value");
                SetNodeValueString(xml, Value);
                CurrentNode.AppendChild(xml);
            }
        }
    }
}

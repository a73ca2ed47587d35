/*
 * Computes the difference between two input dates in the chosen interval and writes it as an
 * integer. DoWork needs exactly two inputs, and otherwise it warns and passes on; when either date
 * is absent, no output is written. Years and months count differences in the calendar fields,
 * while the smaller units come from the TimeSpan with its fraction cut off. LoadXML and SaveXML
 * keep Interval in a child node, and ShowProperties opens frmDateTimeDiff.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Outputs the second input date minus the first in whole units of Interval, cut toward zero.
    /// Years and months count calendar boundaries: 31.12. to 01.01. is one year.
    /// </summary>
    public class HDiff : BaseDateTimeHeaters
    {
        private DateTimeInterval m_Interval = DateTimeInterval.Day;

        public HDiff()
        {
            m_DisplayName = "Diff";
            m_Image = LoadBitmapResource("Diff.bmp");
            // Several inputs are accepted here, and DoWork then checks that there are exactly two.
            m_MultiIN = true;
            m_DataTypeOUT = DataType.Integer;
        }

        public override int HelpFile
        {
            get { return 1097; }
        }

        public DateTimeInterval Interval
        {
            get { return m_Interval; }
            set { m_Interval = value; }
        }

        public override void DoWork(Pipe pipe)
        {
            // With one or three inputs, for example, a warning is raised and base.DoWork still
            // runs, with no output value set.
            if (InValues.Count != 2)
            {
                RaiseFHMessageWarningInputParmaterExpected(2);
                base.DoWork(pipe);
                return;
            }

            object dt1 = GetInDateTime(0);
            object dt2 = GetInDateTime(1);
            if (dt1 != null && dt2 != null)
            {
                DateTime from = (DateTime)dt1;
                DateTime to = (DateTime)dt2;
                // The span is negative when the second date is earlier, so every result carries
                // that sign.
                TimeSpan span = to - from;
                long diff;
                switch (Interval)
                {
                    case DateTimeInterval.Year:
                        // Only the year fields count: 01.01. to 31.12. of the same year is 0,
                        // while 31.12. to 01.01. is 1.
                        diff = to.Year - from.Year;
                        break;
                    case DateTimeInterval.Month:
                        // For example, 15.11.2020 to 02.02.2021 gives 1*12 + 2 - 11 = 3, whatever
                        // the days are.
                        diff = (to.Year - from.Year) * 12 + to.Month - from.Month;
                        break;
                    case DateTimeInterval.Day:
                        // The cast cuts toward zero, so 36 hours is 1 day and -36 hours is -1.
                        diff = (long)span.TotalDays;
                        break;
                    case DateTimeInterval.Hour:
                        diff = (long)span.TotalHours;
                        break;
                    case DateTimeInterval.Minute:
                        diff = (long)span.TotalMinutes;
                        break;
                    default:
                        diff = (long)span.TotalSeconds;
                        break;
                }
                OutValues[pipe].Value = diff;
            }
            base.DoWork(pipe);
        }

        public override DialogResult ShowProperties()
        {
            frmDateTimeDiff frm = new frmDateTimeDiff();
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
                Interval = (DateTimeInterval)GetNodeValueEnum(xml, typeof(DateTimeInterval), (int)Interval);
            }
        }

        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode != null)
            {
                // The interval is written as its enum name.
                XmlNode xml = CreateNode("Interval", Interval.ToString());
                CurrentNode.AppendChild(xml);
            }
        }
    }
}

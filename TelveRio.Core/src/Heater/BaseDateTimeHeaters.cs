using System;
using System.Drawing;

namespace TelveRio.Core.Heater
{
    public abstract class BaseDateTimeHeaters : BaseHeater
    {
        /// <summary>
        /// Unit of the date and time heaters that add or compare.
        /// </summary>
        public enum DateTimeInterval
        {
            Year,
            Month,
            Day,
            Hour,
            Minute,
            Second
        }

        public BaseDateTimeHeaters()
        {
            m_BackColor = Color.Green;
            m_HeaterCategory = HeaterCategory.DateTime;
            m_MultiIN = false;
            m_DataTypeIN = DataType.DateTime;
            m_DataTypeOUT = DataType.DateTime;
        }

        /// <summary>
        /// The input at the index as DateTime. Null when it is empty; a value that is no date, or no
        /// input at all, also raises a warning.
        /// </summary>
        protected object GetInDateTime(int index)
        {
            if (InValues.Count == 0)
            {
                RaiseFHMessageWarningNoInputParameter();
                return null;
            }
            HeaterValue hv = InValues[index];
            object value = hv.GetValue();
            if (value == null || value.ToString().Length == 0)
                return null;
            object dt = hv.GetDateTime();
            if (dt == null)
                RaiseWarning_NoValidDateTime(value);
            return dt;
        }

        /// <summary>
        /// Shared work of the heaters that output one part of their input date.
        /// </summary>
        protected void DoWorkDatePart(Pipe pipe, Func<DateTime, int> part)
        {
            object dt = GetInDateTime(0);
            if (dt != null)
                OutValues[pipe].Value = part((DateTime)dt);
            base.DoWork(pipe);
        }
    }
}

/*
 * Settings window of HDiff, with one list for the interval in which the difference is counted.
 * Like frmDateTimeAdd, the list index is cast directly to and from
 * BaseDateTimeHeaters.DateTimeInterval.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HDiff: the interval in which the difference of the dates is counted.
	/// </summary>
	public class frmDateTimeDiff : BaseHeaterWindow
	{
		private ComboBox m_Interval;

		public frmDateTimeDiff()
		{
			this.Text = RM.GetString("frmDateTimeDiff_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = BaseDateTimeHeaters.DateTimeInterval
			m_Interval = panel.AddChoice(RM.GetString("frmDateTimeDiff_1001"), RM.GetString("frmDateTimeDiff_1002"), RM.GetString("frmDateTimeDiff_1003"), RM.GetString("frmDateTimeDiff_1004"), RM.GetString("frmDateTimeDiff_1005"), RM.GetString("frmDateTimeDiff_1006"), RM.GetString("frmDateTimeDiff_1007"));
			this.ClientSize = new System.Drawing.Size(360, 100);
		}

		private void FillValues()
		{
			// The seven entries must stay in the order of the DateTimeInterval values.
			m_Interval.SelectedIndex = (int)((HDiff)m_Heater).Interval;
		}

		/// <summary>
		/// If nothing is selected, SelectedIndex is -1, and that value is cast to DateTimeInterval
		/// as it is.
		/// </summary>
		private void ApplyValues()
		{
			((HDiff)m_Heater).Interval = (BaseDateTimeHeaters.DateTimeInterval)m_Interval.SelectedIndex;
		}
	}
}

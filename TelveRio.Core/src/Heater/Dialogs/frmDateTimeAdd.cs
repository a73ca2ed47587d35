/*
 * Settings window of HAdd: the interval list and the text of how many units are added. The list
 * index and the BaseDateTimeHeaters.DateTimeInterval value are converted directly into each other,
 * so the seven entries must stay in the order of that enum.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HAdd: how many units of which interval are added to the date.
	/// </summary>
	public class frmDateTimeAdd : BaseHeaterWindow
	{
		private ComboBox m_Interval;
		private TextBox m_Value;

		public frmDateTimeAdd()
		{
			this.Text = RM.GetString("frmDateTimeAdd_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = BaseDateTimeHeaters.DateTimeInterval
			m_Interval = panel.AddChoice(RM.GetString("frmDateTimeAdd_1001"), RM.GetString("frmDateTimeAdd_1002"), RM.GetString("frmDateTimeAdd_1003"), RM.GetString("frmDateTimeAdd_1004"), RM.GetString("frmDateTimeAdd_1005"), RM.GetString("frmDateTimeAdd_1006"), RM.GetString("frmDateTimeAdd_1007"));
			m_Value = panel.AddText(RM.GetString("frmDateTimeAdd_1008"));
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			// A cast, not a lookup: the interval value is the list index, so an interval with a
			// value outside 0..6 throws when SelectedIndex is set.
			m_Interval.SelectedIndex = (int)((HAdd)m_Heater).Interval;
			// Value is text and is not checked here.
			m_Value.Text = ((HAdd)m_Heater).Value;
		}

		private void ApplyValues()
		{
			((HAdd)m_Heater).Interval = (BaseDateTimeHeaters.DateTimeInterval)m_Interval.SelectedIndex;
			((HAdd)m_Heater).Value = m_Value.Text;
		}
	}
}

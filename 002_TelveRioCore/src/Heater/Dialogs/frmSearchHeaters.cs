using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of the heaters that search a text in their input (BaseSearchStringHeater): the
	/// search text and case handling. frmIndexOf and frmOccur share it.
	/// </summary>
	public class frmSearchString : BaseHeaterWindow
	{
		private TextBox m_SearchText;
		private CheckBox m_IgnoreCase;

		public frmSearchString()
		{
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_SearchText = panel.AddText(RM.GetString("frmSearchString_1000"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmSearchString_1001"));
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			m_SearchText.Text = ((BaseSearchStringHeater)m_Heater).SearchText;
			m_IgnoreCase.Checked = ((BaseSearchStringHeater)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((BaseSearchStringHeater)m_Heater).SearchText = m_SearchText.Text;
			((BaseSearchStringHeater)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}

	/// <summary>
	/// Settings of HIndexOf.
	/// </summary>
	public class frmIndexOf : frmSearchString
	{
		public frmIndexOf()
		{
			this.Text = RM.GetString("frmIndexOf_1000");
		}
	}

	/// <summary>
	/// Settings of HOccur.
	/// </summary>
	public class frmOccur : frmSearchString
	{
		public frmOccur()
		{
			this.Text = RM.GetString("frmOccur_1000");
		}
	}

	/// <summary>
	/// Settings of HSplit: the delimiter and the number of the part that is returned.
	/// </summary>
	public class frmSplit : BaseHeaterWindow
	{
		private TextBox m_Delimiter;
		private NumericUpDown m_Index;

		public frmSplit()
		{
			this.Text = RM.GetString("frmSplit_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Delimiter = panel.AddText(RM.GetString("frmSplit_1001"));
			m_Index = panel.AddNumber(RM.GetString("frmSplit_1002"), 0, int.MaxValue);
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			m_Delimiter.Text = ((HSplit)m_Heater).Delimiter;
			m_Index.Value = ((HSplit)m_Heater).Index;
		}

		private void ApplyValues()
		{
			((HSplit)m_Heater).Delimiter = m_Delimiter.Text;
			((HSplit)m_Heater).Index = (int)m_Index.Value;
		}
	}

	/// <summary>
	/// Settings of HRegEx: the pattern and case handling.
	/// </summary>
	public class frmRegEx : BaseHeaterWindow
	{
		private TextBox m_Pattern;
		private CheckBox m_IgnoreCase;

		public frmRegEx()
		{
			this.Text = RM.GetString("frmRegEx_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Pattern = panel.AddText(RM.GetString("frmRegEx_1001"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmRegEx_1002"));
			this.ClientSize = new System.Drawing.Size(400, 120);
		}

		private void FillValues()
		{
			m_Pattern.Text = ((HRegEx)m_Heater).Pattern;
			m_IgnoreCase.Checked = ((HRegEx)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HRegEx)m_Heater).Pattern = m_Pattern.Text;
			((HRegEx)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}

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
			m_Interval.SelectedIndex = (int)((HAdd)m_Heater).Interval;
			m_Value.Text = ((HAdd)m_Heater).Value;
		}

		private void ApplyValues()
		{
			((HAdd)m_Heater).Interval = (BaseDateTimeHeaters.DateTimeInterval)m_Interval.SelectedIndex;
			((HAdd)m_Heater).Value = m_Value.Text;
		}
	}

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
			m_Interval.SelectedIndex = (int)((HDiff)m_Heater).Interval;
		}

		private void ApplyValues()
		{
			((HDiff)m_Heater).Interval = (BaseDateTimeHeaters.DateTimeInterval)m_Interval.SelectedIndex;
		}
	}
}

/*
 * Settings window of HAppend. Three text boxes hold the delimiter and the texts added at the start
 * and end, and two check boxes hold the two ignore options. FillValues copies the heater's
 * properties into the controls, and ApplyValues writes them back.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HAppend.
	/// </summary>
	public class frmAppend : BaseHeaterWindow
	{
		private TextBox m_Delimiter;
		private TextBox m_AddStringStart;
		private TextBox m_AddStringEnd;
		private CheckBox m_IgnoreEmptyFields;
		private CheckBox m_IgnoreAlreadyAddedValues;

		public frmAppend()
		{
			this.Text = RM.GetString("frmAppend_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Delimiter = panel.AddText(RM.GetString("frmAppend_1001"));
			m_AddStringStart = panel.AddText(RM.GetString("frmAppend_1002"));
			m_AddStringEnd = panel.AddText(RM.GetString("frmAppend_1003"));
			m_IgnoreEmptyFields = panel.AddCheck(RM.GetString("frmAppend_1004"));
			m_IgnoreAlreadyAddedValues = panel.AddCheck(RM.GetString("frmAppend_1005"));
		}

		private HAppend MyHeater
		{
			get { return (HAppend)m_Heater; }
		}

		private void FillValues()
		{
			// Texts are taken as they are, without trimming.
			m_Delimiter.Text = MyHeater.Delimiter;
			m_AddStringStart.Text = MyHeater.AddStringStart;
			m_AddStringEnd.Text = MyHeater.AddStringEnd;
			m_IgnoreEmptyFields.Checked = MyHeater.IgnoreEmptyFields;
			m_IgnoreAlreadyAddedValues.Checked = MyHeater.IgnoreAlreadyAddedValues;
		}

		private void ApplyValues()
		{
			// An empty box stores an empty delimiter or prefix and suffix, and spaces typed here
			// are kept as part of the value.
			MyHeater.Delimiter = m_Delimiter.Text;
			MyHeater.AddStringStart = m_AddStringStart.Text;
			MyHeater.AddStringEnd = m_AddStringEnd.Text;
			MyHeater.IgnoreEmptyFields = m_IgnoreEmptyFields.Checked;
			MyHeater.IgnoreAlreadyAddedValues = m_IgnoreAlreadyAddedValues.Checked;
		}
	}
}

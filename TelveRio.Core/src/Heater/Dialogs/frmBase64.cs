/*
 * Settings window of HBase64. The mode list stands for the Encode flag, and the check boxes and
 * the number field map one-to-one onto IncludeLineBreaks, Codepage and RawOutput. FillValues loads
 * the controls from the heater, and ApplyValues stores them back.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HBase64: encode or decode, line breaks, code page of texts, raw byte output.
	/// </summary>
	public class frmBase64 : BaseHeaterWindow
	{
		private ComboBox m_Mode;
		private CheckBox m_IncludeLineBreaks;
		private NumericUpDown m_Codepage;
		private CheckBox m_RawOutput;

		public frmBase64()
		{
			this.Text = RM.GetString("frmBase64_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// 0 = encode, 1 = decode
			m_Mode = panel.AddChoice(RM.GetString("frmBase64_1001"), RM.GetString("frmBase64_1002"), RM.GetString("frmBase64_1003"));
			m_IncludeLineBreaks = panel.AddCheck(RM.GetString("frmBase64_1004"));
			// Accepts 0..65535; values outside that range cannot be entered, and setting Value to
			// such a number in FillValues throws.
			m_Codepage = panel.AddNumber(RM.GetString("frmBase64_1005"), 0, 65535);
			m_RawOutput = panel.AddCheck(RM.GetString("frmBase64_1006"));
			this.ClientSize = new System.Drawing.Size(380, 170);
		}

		private HBase64 MyHeater
		{
			get { return (HBase64)m_Heater; }
		}

		private void FillValues()
		{
			// Encode true selects index 0 and false selects index 1, which matches the comparison
			// in ApplyValues.
			m_Mode.SelectedIndex = MyHeater.Encode ? 0 : 1;
			m_IncludeLineBreaks.Checked = MyHeater.IncludeLineBreaks;
			m_Codepage.Value = MyHeater.Codepage;
			m_RawOutput.Checked = MyHeater.RawOutput;
		}

		private void ApplyValues()
		{
			MyHeater.Encode = (m_Mode.SelectedIndex == 0);
			MyHeater.IncludeLineBreaks = m_IncludeLineBreaks.Checked;
			MyHeater.Codepage = (int)m_Codepage.Value;
			MyHeater.RawOutput = m_RawOutput.Checked;
		}
	}
}

/*
 * Edits an HRegEx's pattern and case flag; the pattern is stored as typed and is not compiled
 * here.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// A null Pattern shows as an empty box and is written back as an empty string.
			m_Pattern.Text = ((HRegEx)m_Heater).Pattern;
			m_IgnoreCase.Checked = ((HRegEx)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HRegEx)m_Heater).Pattern = m_Pattern.Text;
			((HRegEx)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}
}

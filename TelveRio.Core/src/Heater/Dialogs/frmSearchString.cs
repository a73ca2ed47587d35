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
}

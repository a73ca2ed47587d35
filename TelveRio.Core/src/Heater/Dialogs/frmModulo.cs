/*
 * Edits an HModulo's divisor and decimal flag; the divisor stays text here and is stored without
 * being parsed.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HModulo: divisor (text, may hold parameters) and decimal output.
	/// </summary>
	public class frmModulo : BaseHeaterWindow
	{
		private TextBox m_Modulo;
		private CheckBox m_WithDecimals;

		public frmModulo()
		{
			this.Text = RM.GetString("frmModulo_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Modulo = panel.AddText(RM.GetString("frmModulo_1001"));
			m_WithDecimals = panel.AddCheck(RM.GetString("frmModulo_1002"));
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			// A null Modulo shows as an empty box and comes back as an empty string.
			m_Modulo.Text = ((HModulo)m_Heater).Modulo;
			m_WithDecimals.Checked = ((HModulo)m_Heater).WithDecimals;
		}

		private void ApplyValues()
		{
			((HModulo)m_Heater).Modulo = m_Modulo.Text;
			((HModulo)m_Heater).WithDecimals = m_WithDecimals.Checked;
		}
	}
}

/*
 * Edits an HSplit heater's Delimiter in a text box and its Index in a number box. FillValues
 * copies both from the heater into the controls and ApplyValues copies them back; both are handed
 * to FHSettingsPanel.Attach.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// Index 0 can be entered here, and HSplit.DoWork answers it with a warning and an
			// empty output.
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
}

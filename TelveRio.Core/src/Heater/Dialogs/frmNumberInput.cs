/*
 * Edits the operand text of any BaseArithmeticOperation heater; no title is set here, and the text
 * is stored without parsing.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Operand of the arithmetic heaters (BaseArithmeticOperation); the caller sets the title.
	/// </summary>
	public class frmNumberInput : BaseHeaterWindow
	{
		private TextBox m_Operand;

		public frmNumberInput()
		{
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Operand = panel.AddText(RM.GetString("frmNumberInput_1001"));
			this.ClientSize = new System.Drawing.Size(360, 100);
		}

		private void FillValues()
		{
			// The cast needs m_Heater to derive from BaseArithmeticOperation; otherwise it throws
			// InvalidCastException.
			m_Operand.Text = ((BaseArithmeticOperation)m_Heater).Operand;
		}

		private void ApplyValues()
		{
			((BaseArithmeticOperation)m_Heater).Operand = m_Operand.Text;
		}
	}
}

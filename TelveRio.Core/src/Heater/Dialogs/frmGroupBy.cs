/*
 * Edits an HGroupBy's grouping text and case setting. The constructor registers FillValues and
 * ApplyValues with a settings panel, and those copy the two values between the controls and
 * m_Heater cast to HGroupBy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Settings of HGroupBy: group while the inputs change, or while they hold a text.
	/// </summary>
	public class frmGroupBy : BaseHeaterWindow
	{
		private TextBox m_GroupByInString;
		private CheckBox m_IgnoreCase;

		public frmGroupBy()
		{
			this.Text = RM.GetString("frmGroupBy_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_GroupByInString = panel.AddText(RM.GetString("frmGroupBy_1001"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmGroupBy_1002"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			// A null GroupByInString shows as an empty box and comes back from ApplyValues as an
			// empty string.
			m_GroupByInString.Text = ((HGroupBy)m_Heater).GroupByInString;
			m_IgnoreCase.Checked = ((HGroupBy)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HGroupBy)m_Heater).GroupByInString = m_GroupByInString.Text;
			((HGroupBy)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}
}

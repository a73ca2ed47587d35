/*
 * One dialog serves both HMin and HMax, mapping their two flags Overall and EqualIncommingValues
 * onto a single three-way choice. Any heater that is not an HMin is cast to HMax.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HMin and HMax: value per row, over all rows, or per key (first input).
	/// </summary>
	public class frmMinMax : BaseHeaterWindow
	{
		private ComboBox m_Mode;

		public frmMinMax()
		{
			this.Text = RM.GetString("frmMinMax_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// 0 = each row, 1 = Overall, 2 = EqualIncommingValues
			m_Mode = panel.AddChoice(RM.GetString("frmMinMax_1001"), RM.GetString("frmMinMax_1002"), RM.GetString("frmMinMax_1003"), RM.GetString("frmMinMax_1004"));
			this.ClientSize = new System.Drawing.Size(400, 100);
		}

		private void FillValues()
		{
			bool overall, equal;
			if (m_Heater is HMin)
			{
				overall = ((HMin)m_Heater).Overall;
				equal = ((HMin)m_Heater).EqualIncommingValues;
			}
			else
			{
				overall = ((HMax)m_Heater).Overall;
				equal = ((HMax)m_Heater).EqualIncommingValues;
			}
			// Overall takes precedence: if both flags are true, the choice shows 1.
			m_Mode.SelectedIndex = overall ? 1 : (equal ? 2 : 0);
		}

		private void ApplyValues()
		{
			// Each branch writes both flags, so at most one ends up true; index -1 (nothing
			// selected) clears both, the same as index 0.
			if (m_Heater is HMin)
			{
				((HMin)m_Heater).Overall = (m_Mode.SelectedIndex == 1);
				((HMin)m_Heater).EqualIncommingValues = (m_Mode.SelectedIndex == 2);
			}
			else
			{
				((HMax)m_Heater).Overall = (m_Mode.SelectedIndex == 1);
				((HMax)m_Heater).EqualIncommingValues = (m_Mode.SelectedIndex == 2);
			}
		}
	}
}

/*
 * Edits an HFilter's filter type and case setting. The constructor builds a choice and a check box
 * on a settings panel and registers FillValues and ApplyValues with it. FillValues copies the
 * heater's values into the controls, and ApplyValues copies them back; both cast m_Heater to
 * HFilter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HFilter: filter by a boolean input or filter duplicate rows.
	/// </summary>
	public class frmFilter : BaseHeaterWindow
	{
		private ComboBox m_FilterType;
		private CheckBox m_IgnoreCase;

		public frmFilter()
		{
			this.Text = RM.GetString("frmFilter_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HFilter.HFilterType
			m_FilterType = panel.AddChoice(RM.GetString("frmFilter_1001"), RM.GetString("frmFilter_1002"), RM.GetString("frmFilter_1003"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmFilter_1004"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			// The choice's position is the enum's numeric value, so a stored FilterType outside
			// the choice's range makes this assignment throw.
			m_FilterType.SelectedIndex = (int)((HFilter)m_Heater).FilterType;
			m_IgnoreCase.Checked = ((HFilter)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HFilter)m_Heater).FilterType = (HFilter.HFilterType)m_FilterType.SelectedIndex;
			((HFilter)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}
}

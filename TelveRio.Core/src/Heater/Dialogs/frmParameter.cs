/*
 * Edits an HParameter's action and parameter name, copying them between the controls and m_Heater
 * cast to HParameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HParameter: get or set which definition parameter.
	/// </summary>
	public class frmParameter : BaseHeaterWindow
	{
		private ComboBox m_Action;
		private ComboBox m_ParameterName;

		public frmParameter()
		{
			this.Text = RM.GetString("frmParameter_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HParameter.ParameterAction
			m_Action = panel.AddChoice(RM.GetString("frmParameter_1001"), RM.GetString("frmParameter_1002"), RM.GetString("frmParameter_1003"), RM.GetString("frmParameter_1004"));
			// AddParameter returns a ComboBox, and its Text, not a selection, carries the name in
			// both directions.
			m_ParameterName = panel.AddParameter(RM.GetString("frmParameter_1005"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			// The three action texts must stay in HParameter.ParameterAction order; a stored value
			// above 2 makes this assignment throw.
			m_Action.SelectedIndex = (int)((HParameter)m_Heater).Action;
			m_ParameterName.Text = ((HParameter)m_Heater).ParameterName;
		}

		private void ApplyValues()
		{
			((HParameter)m_Heater).Action = (HParameter.ParameterAction)m_Action.SelectedIndex;
			((HParameter)m_Heater).ParameterName = m_ParameterName.Text;
		}
	}
}

/*
 * Settings window of HClone: a check box for Debug and a text box for Identifier. Both are read
 * from the heater in FillValues and written back in ApplyValues.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HClone: write the value as a debug message, under which identifier.
	/// </summary>
	public class frmClone : BaseHeaterWindow
	{
		private CheckBox m_Debug;
		private TextBox m_Identifier;

		public frmClone()
		{
			this.Text = RM.GetString("frmClone_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Debug = panel.AddCheck(RM.GetString("frmClone_1001"));
			m_Identifier = panel.AddText(RM.GetString("frmClone_1002"));
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			// The heater is cast on each access; any other heater type throws
			// InvalidCastException.
			m_Debug.Checked = ((HClone)m_Heater).Debug;
			m_Identifier.Text = ((HClone)m_Heater).Identifier;
		}

		private void ApplyValues()
		{
			((HClone)m_Heater).Debug = m_Debug.Checked;
			((HClone)m_Heater).Identifier = m_Identifier.Text;
		}
	}
}

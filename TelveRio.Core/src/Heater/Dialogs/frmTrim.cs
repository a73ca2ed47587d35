/*
 * Edits which side an HTrim heater trims, using one choice list whose index is the HTrim.TrimType
 * value. FillValues selects the stored value and ApplyValues casts the selected index back.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HTrim: which side is trimmed.
	/// </summary>
	public class frmTrim : BaseHeaterWindow
	{
		private ComboBox m_Trim;

		public frmTrim()
		{
			this.Text = RM.GetString("frmTrim_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HTrim.TrimType
			m_Trim = panel.AddChoice(RM.GetString("frmTrim_1001"), RM.GetString("frmTrim_1002"), RM.GetString("frmTrim_1003"), RM.GetString("frmTrim_1004"));
			this.ClientSize = new System.Drawing.Size(360, 100);
		}

		private void FillValues()
		{
			// The list order and the enum order must match for a stored value to come back
			// unchanged.
			m_Trim.SelectedIndex = (int)((HTrim)m_Heater).Trim;
		}

		private void ApplyValues()
		{
			((HTrim)m_Heater).Trim = (HTrim.TrimType)m_Trim.SelectedIndex;
		}
	}
}

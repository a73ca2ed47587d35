/*
 * Edits which part of the path an HPath returns, as a single choice copied to and from m_Heater
 * cast to HPath.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HPath: which part of the joined path is returned.
	/// </summary>
	public class frmPath : BaseHeaterWindow
	{
		private ComboBox m_Retrieve;

		public frmPath()
		{
			this.Text = RM.GetString("frmPath_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HPath.PathType
			m_Retrieve = panel.AddChoice(RM.GetString("frmPath_1001"), RM.GetString("frmPath_1002"), RM.GetString("frmPath_1003"), RM.GetString("frmPath_1004"), RM.GetString("frmPath_1005"), RM.GetString("frmPath_1006"));
			this.ClientSize = new System.Drawing.Size(380, 100);
		}

		private void FillValues()
		{
			// Five texts give indices 0 to 4; a stored Retrieve outside that range makes this
			// assignment throw.
			m_Retrieve.SelectedIndex = (int)((HPath)m_Heater).Retrieve;
		}

		private void ApplyValues()
		{
			((HPath)m_Heater).Retrieve = (HPath.PathType)m_Retrieve.SelectedIndex;
		}
	}
}

/*
 * Edits an HSystem heater: the kind of value to retrieve, the environment variable name, the
 * adapter with its side, and a check box for the sheet name option. HSystem keeps the side as the
 * text "WRITE" or "READ", while AdapterChoice works with DefinitionType, so FillValues and
 * ApplyValues translate between the two. Every other value is copied directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HSystem: what is retrieved, with the environment variable or the adapter it
	/// needs.
	/// </summary>
	public class frmSystem : BaseHeaterWindow
	{
		private ComboBox m_RetrieveType;
		private TextBox m_EnvironmentVariable;
		private AdapterChoice m_Adapter;
		private CheckBox m_ExcelSheetName;

		public frmSystem()
		{
			this.Text = RM.GetString("frmSystem_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HSystem.RetrieveTypes
			m_RetrieveType = panel.AddChoice(RM.GetString("frmSystem_1001"), RM.GetString("frmSystem_1002"), RM.GetString("frmSystem_1003"), RM.GetString("frmSystem_1004"), RM.GetString("frmSystem_1005"), RM.GetString("frmSystem_1006"), RM.GetString("frmSystem_1007"), RM.GetString("frmSystem_1008"));
			m_EnvironmentVariable = panel.AddText(RM.GetString("frmSystem_1009"));
			// HSystem looks the adapter up by its ID, so there is no "main adapter" entry.
			m_Adapter = new AdapterChoice(panel, false);
			m_ExcelSheetName = panel.AddCheck(RM.GetString("frmSystem_1010"));
			this.ClientSize = new System.Drawing.Size(420, 180);
		}

		private HSystem MyHeater
		{
			get { return (HSystem)m_Heater; }
		}

		private void FillValues()
		{
			m_RetrieveType.SelectedIndex = (int)MyHeater.RetrieveType;
			m_EnvironmentVariable.Text = MyHeater.EnvironmentVariable;
			// Any side text other than exactly "WRITE", including null or lower case, is shown as
			// Read.
			m_Adapter.SetValue(MyHeater.Side == "WRITE" ? DefinitionType.Write : DefinitionType.Read, MyHeater.Adapter);
			m_ExcelSheetName.Checked = MyHeater.ExcelSheetName;
		}

		private void ApplyValues()
		{
			MyHeater.RetrieveType = (HSystem.RetrieveTypes)m_RetrieveType.SelectedIndex;
			MyHeater.EnvironmentVariable = m_EnvironmentVariable.Text;
			// Only DefinitionType.Write gives "WRITE", and every other side is saved as "READ". A
			// loaded side that was not exactly "WRITE" therefore comes back as "READ".
			MyHeater.Side = (m_Adapter.Side == DefinitionType.Write) ? "WRITE" : "READ";
			MyHeater.Adapter = m_Adapter.Adapter;
			MyHeater.ExcelSheetName = m_ExcelSheetName.Checked;
		}
	}
}

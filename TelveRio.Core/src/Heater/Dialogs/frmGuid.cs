/*
 * Edits an HGuid's output format, lower-case flag and per-row flag. The format choice is created
 * empty in the constructor and is filled from the heater's OutputFormats in FillValues, so
 * FillValues has to run before ApplyValues reads the selection.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HGuid: output format, lower case, a new GUID for each row.
	/// </summary>
	public class frmGuid : BaseHeaterWindow
	{
		private ComboBox m_OutputFormat;
		private CheckBox m_LowerCase;
		private CheckBox m_NewGuidPerEachRow;

		public frmGuid()
		{
			this.Text = RM.GetString("frmGuid_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_OutputFormat = panel.AddChoice(RM.GetString("frmGuid_1001"));
			m_LowerCase = panel.AddCheck(RM.GetString("frmGuid_1002"));
			m_NewGuidPerEachRow = panel.AddCheck(RM.GetString("frmGuid_1003"));
			this.ClientSize = new System.Drawing.Size(360, 140);
		}

		private HGuid MyHeater
		{
			get { return (HGuid)m_Heater; }
		}

		private void FillValues()
		{
			// The format specifiers of Guid.ToString that the heater offers
			m_OutputFormat.Items.AddRange(MyHeater.OutputFormats);
			// SelectedItem matches by equality, so the stored OutputFormat is selected only if it
			// appears among OutputFormats.
			m_OutputFormat.SelectedItem = MyHeater.OutputFormat;
			m_LowerCase.Checked = MyHeater.LowerCase;
			m_NewGuidPerEachRow.Checked = MyHeater.NewGuidPerEachRow;
		}

		private void ApplyValues()
		{
			// SelectedItem is null when nothing is selected, and the cast then stores null.
			MyHeater.OutputFormat = (string)m_OutputFormat.SelectedItem;
			MyHeater.LowerCase = m_LowerCase.Checked;
			MyHeater.NewGuidPerEachRow = m_NewGuidPerEachRow.Checked;
		}
	}
}

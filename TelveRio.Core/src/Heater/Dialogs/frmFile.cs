/*
 * Settings window of HFile. Direction and ReturnType are stored on the heater as strings, so the
 * two lists are matched against the literals "Read"/"Write" and "String"/"RAW". The other controls
 * map one-to-one onto heater properties. FillValues leaves the direction unselected for any other
 * value, and ApplyValues then leaves Direction unchanged.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HFile: read or write, other folder, binary or text with code page, overwrite,
	/// append, new line and the type of what is read.
	/// </summary>
	public class frmFile : BaseHeaterWindow
	{
		private ComboBox m_Direction;
		private TextBox m_ChangePathTo;
		private CheckBox m_Binary;
		private NumericUpDown m_CodePage;
		private CheckBox m_Override;
		private CheckBox m_Append;
		private CheckBox m_AddNewline;
		private ComboBox m_ReturnType;

		public frmFile()
		{
			this.Text = RM.GetString("frmFile_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// 0 = "Read", 1 = "Write"
			m_Direction = panel.AddChoice(RM.GetString("frmFile_1001"), RM.GetString("frmFile_1002"), RM.GetString("frmFile_1003"));
			m_ChangePathTo = panel.AddText(RM.GetString("frmFile_1004"));
			m_Binary = panel.AddCheck(RM.GetString("frmFile_1005"));
			// Accepts 0..65535; a CodePage outside that range throws when FillValues sets Value.
			m_CodePage = panel.AddNumber(RM.GetString("frmFile_1006"), 0, 65535);
			m_Override = panel.AddCheck(RM.GetString("frmFile_1007"));
			m_Append = panel.AddCheck(RM.GetString("frmFile_1008"));
			m_AddNewline = panel.AddCheck(RM.GetString("frmFile_1009"));
			// The entries are the literal values stored in ReturnType, not resource texts, so they
			// must not be translated.
			m_ReturnType = panel.AddChoice(RM.GetString("frmFile_1010"), "String", "RAW");
			this.ClientSize = new System.Drawing.Size(420, 270);
		}

		private HFile MyHeater
		{
			get { return (HFile)m_Heater; }
		}

		private void FillValues()
		{
			// A new heater has no direction yet: nothing is chosen.
			m_Direction.SelectedIndex = (MyHeater.Direction == "Read") ? 0 : ((MyHeater.Direction == "Write") ? 1 : -1);
			m_ChangePathTo.Text = MyHeater.ChangePathTo;
			m_Binary.Checked = MyHeater.Binary;
			m_CodePage.Value = MyHeater.CodePage;
			m_Override.Checked = MyHeater.Override;
			m_Append.Checked = MyHeater.Append;
			m_AddNewline.Checked = MyHeater.AddNewline;
			// SelectedItem matches by equality, so only exactly "String" or "RAW" shows as chosen;
			// otherwise no entry is selected.
			m_ReturnType.SelectedItem = MyHeater.ReturnType;
		}

		private void ApplyValues()
		{
			// With no direction chosen, the heater keeps the Direction it had.
			if (m_Direction.SelectedIndex >= 0)
			{
				MyHeater.Direction = (m_Direction.SelectedIndex == 0) ? "Read" : "Write";
			}
			MyHeater.ChangePathTo = m_ChangePathTo.Text;
			MyHeater.Binary = m_Binary.Checked;
			MyHeater.CodePage = (int)m_CodePage.Value;
			MyHeater.Override = m_Override.Checked;
			MyHeater.Append = m_Append.Checked;
			MyHeater.AddNewline = m_AddNewline.Checked;
			// With no entry selected, SelectedItem is null and null is stored.
			MyHeater.ReturnType = (string)m_ReturnType.SelectedItem;
		}
	}
}

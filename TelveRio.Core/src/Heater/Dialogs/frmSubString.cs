/*
 * Edits an HSubString heater with two sets of settings. The first set is the start index and
 * length as text, with an option for reverse order. The second, Advanced set is the search start
 * and end texts, case handling, the kind of extraction and a delimiter. FillValues copies every
 * property into its control and ApplyValues copies each back, both handed to
 * FHSettingsPanel.Attach. Both sets are saved whichever one Advanced selects.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HSubString: position and length, or (Advanced) the text between two search texts.
	/// </summary>
	public class frmSubString : BaseHeaterWindow
	{
		private TextBox m_StartIndex;
		private TextBox m_Length;
		private CheckBox m_ReverseOrder;
		private CheckBox m_Advanced;
		private TextBox m_SearchStart;
		private TextBox m_SearchEnd;
		private CheckBox m_IgnoreCase;
		private ComboBox m_Extract;
		private TextBox m_Delimiter;

		public frmSubString()
		{
			this.Text = RM.GetString("frmSubString_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Start and length use plain text boxes, not number boxes, and are stored as text
			// without any check, so any text gets through to the heater.
			m_StartIndex = panel.AddText(RM.GetString("frmSubString_1001"));
			m_Length = panel.AddText(RM.GetString("frmSubString_1002"));
			m_ReverseOrder = panel.AddCheck(RM.GetString("frmSubString_1003"));
			m_Advanced = panel.AddCheck(RM.GetString("frmSubString_1004"));
			m_SearchStart = panel.AddText(RM.GetString("frmSubString_1005"));
			m_SearchEnd = panel.AddText(RM.GetString("frmSubString_1006"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmSubString_1007"));
			// Index = HSubString.ExtractType
			m_Extract = panel.AddChoice(RM.GetString("frmSubString_1008"), RM.GetString("frmSubString_1009"), RM.GetString("frmSubString_1010"), RM.GetString("frmSubString_1011"));
			m_Delimiter = panel.AddText(RM.GetString("frmSubString_1012"));
			this.ClientSize = new System.Drawing.Size(420, 330);
		}

		private HSubString MyHeater
		{
			get { return (HSubString)m_Heater; }
		}

		private void FillValues()
		{
			m_StartIndex.Text = MyHeater.StartIndex;
			m_Length.Text = MyHeater.Length;
			m_ReverseOrder.Checked = MyHeater.ReverseOrder;
			m_Advanced.Checked = MyHeater.Advanced;
			m_SearchStart.Text = MyHeater.SearchStart;
			m_SearchEnd.Text = MyHeater.SearchEnd;
			m_IgnoreCase.Checked = MyHeater.IgnoreCase;
			// The stored value is cast to an int here, and the selected index is cast back to
			// ExtractType in ApplyValues. Reordering the entries therefore changes which
			// ExtractType a saved choice means.
			m_Extract.SelectedIndex = (int)MyHeater.Extract;
			m_Delimiter.Text = MyHeater.Delimiter;
		}

		private void ApplyValues()
		{
			MyHeater.StartIndex = m_StartIndex.Text;
			MyHeater.Length = m_Length.Text;
			MyHeater.ReverseOrder = m_ReverseOrder.Checked;
			MyHeater.Advanced = m_Advanced.Checked;
			MyHeater.SearchStart = m_SearchStart.Text;
			MyHeater.SearchEnd = m_SearchEnd.Text;
			MyHeater.IgnoreCase = m_IgnoreCase.Checked;
			MyHeater.Extract = (HSubString.ExtractType)m_Extract.SelectedIndex;
			MyHeater.Delimiter = m_Delimiter.Text;
		}
	}
}

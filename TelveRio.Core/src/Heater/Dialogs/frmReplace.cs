/*
 * Edits the HReplace settings: a single find and replace pair with its match options, a replace
 * list or file with code page, delimiter and columns, and an in-memory table with search and
 * replace fields. The constructor builds all the controls on one settings panel, and FillValues
 * and ApplyValues copy every value between them and MyHeater, which is m_Heater cast to HReplace.
 * The in-memory table choice holds a leading text entry followed by the tables from
 * InMemoryAdapter.GetTables, so a table's index in the choice is its list position plus one.
 * FillValues calls GetTables again and relies on it returning the tables in the same order as when
 * the choice was filled.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HReplace: one find/replace pair, a replace list or file, or an in-memory table.
	/// </summary>
	public class frmReplace : BaseHeaterWindow
	{
		private ComboBox m_Find;
		private TextBox m_Replace;
		private CheckBox m_WholeStringCompare;
		private CheckBox m_IgnoreCase;
		private CheckBox m_OnlyFirstMatch;
		private CheckBox m_StartsWith;
		private CheckBox m_EndsWith;
		private CheckBox m_RepeatReplace;
		private CheckBox m_CompleteReplace;
		private ComboBox m_DefaultIfNoMatch;
		private TextBox m_ReplaceFile;
		private NumericUpDown m_CodePage;
		private TextBox m_Delimiter;
		private NumericUpDown m_ColumnFind;
		private NumericUpDown m_ColumnReplace;
		private CheckBox m_CancelListProcessingAfterFirstMatch;
		private ComboBox m_InMemoryTable;
		private TextBox m_InMemorySearchField;
		private TextBox m_InMemoryReplaceField;
		private TextBox m_ReplaceList;

		public frmReplace()
		{
			this.Text = RM.GetString("frmReplace_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// The markers are the texts that HReplace.InitRun recognises in Find.
			m_Find = panel.Add(RM.GetString("frmReplace_1001"), new ComboBox());
			// The combo is editable: the markers are offered as choices, but any typed find text
			// is kept too, because only Text is read back.
			m_Find.Items.AddRange(new object[] { " -<HTML Tags>- ", " -<NEWLINE>- ", " -<TAB>- ", " -<SPACE>- " });
			m_Replace = panel.AddText(RM.GetString("frmReplace_1002"));
			m_WholeStringCompare = panel.AddCheck(RM.GetString("frmReplace_1003"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmReplace_1004"));
			m_OnlyFirstMatch = panel.AddCheck(RM.GetString("frmReplace_1005"));
			m_StartsWith = panel.AddCheck(RM.GetString("frmReplace_1006"));
			m_EndsWith = panel.AddCheck(RM.GetString("frmReplace_1007"));
			m_RepeatReplace = panel.AddCheck(RM.GetString("frmReplace_1008"));
			m_CompleteReplace = panel.AddCheck(RM.GetString("frmReplace_1009"));
			m_DefaultIfNoMatch = panel.Add(RM.GetString("frmReplace_1010"), new ComboBox());
			// This marker is offered the same way, and the box still accepts any other text.
			m_DefaultIfNoMatch.Items.Add(" -<INPUT VALUE>- ");
			m_ReplaceFile = panel.AddText(RM.GetString("frmReplace_1011"));
			// A stored code page outside 0 to 65535 makes the Value assignment in FillValues
			// throw.
			m_CodePage = panel.AddNumber(RM.GetString("frmReplace_1012"), 0, 65535);
			m_Delimiter = panel.AddText(RM.GetString("frmReplace_1013"));
			// Columns start at 1, so a stored ColumnFind or ColumnReplace of 0 makes the Value
			// assignment in FillValues throw.
			m_ColumnFind = panel.AddNumber(RM.GetString("frmReplace_1014"), 1, 9999);
			m_ColumnReplace = panel.AddNumber(RM.GetString("frmReplace_1015"), 1, 9999);
			m_CancelListProcessingAfterFirstMatch = panel.AddCheck(RM.GetString("frmReplace_1016"));
			// The first entry is this text, which stands for no table; the table objects follow
			// it.
			m_InMemoryTable = panel.AddChoice(RM.GetString("frmReplace_1017"), RM.GetString("frmReplace_1018"));
			m_InMemoryTable.Items.AddRange(InMemoryAdapter.GetTables().ToArray());
			m_InMemorySearchField = panel.AddText(RM.GetString("frmReplace_1019"));
			m_InMemoryReplaceField = panel.AddText(RM.GetString("frmReplace_1020"));
			m_ReplaceList = panel.AddTextBlock(RM.GetString("frmReplace_1021"));
			this.ClientSize = new System.Drawing.Size(480, 640);
		}

		private HReplace MyHeater
		{
			get { return (HReplace)m_Heater; }
		}

		private void FillValues()
		{
			m_Find.Text = MyHeater.Find;
			m_Replace.Text = MyHeater.Replace;
			m_WholeStringCompare.Checked = MyHeater.WholeStringCompare;
			m_IgnoreCase.Checked = MyHeater.IgnoreCase;
			m_OnlyFirstMatch.Checked = MyHeater.OnlyFirstMatch;
			m_StartsWith.Checked = MyHeater.StartsWith;
			m_EndsWith.Checked = MyHeater.EndsWith;
			m_RepeatReplace.Checked = MyHeater.RepeatReplace;
			m_CompleteReplace.Checked = MyHeater.CompleteReplace;
			m_DefaultIfNoMatch.Text = MyHeater.DefaultIfNoMatch;
			m_ReplaceFile.Text = MyHeater.ReplaceFile;
			m_CodePage.Value = MyHeater.CodePage;
			m_Delimiter.Text = MyHeater.Delimiter;
			m_ColumnFind.Value = MyHeater.ColumnFind;
			m_ColumnReplace.Value = MyHeater.ColumnReplace;
			m_CancelListProcessingAfterFirstMatch.Checked = MyHeater.CancelListProcessingAfterFirstMatch;
			// FindIndex returns -1 when no table has the stored ID, which selects entry 0, the
			// no-table text. A match at list position 2 selects entry 3.
			m_InMemoryTable.SelectedIndex = InMemoryAdapter.GetTables().FindIndex(t => t.ID == MyHeater.InMemoryTableID) + 1;
			m_InMemorySearchField.Text = MyHeater.InMemorySearchField;
			m_InMemoryReplaceField.Text = MyHeater.InMemoryReplaceField;
			m_ReplaceList.Text = MyHeater.ReplaceList;
		}

		private void ApplyValues()
		{
			MyHeater.Find = m_Find.Text;
			MyHeater.Replace = m_Replace.Text;
			MyHeater.WholeStringCompare = m_WholeStringCompare.Checked;
			MyHeater.IgnoreCase = m_IgnoreCase.Checked;
			MyHeater.OnlyFirstMatch = m_OnlyFirstMatch.Checked;
			MyHeater.StartsWith = m_StartsWith.Checked;
			MyHeater.EndsWith = m_EndsWith.Checked;
			MyHeater.RepeatReplace = m_RepeatReplace.Checked;
			MyHeater.CompleteReplace = m_CompleteReplace.Checked;
			// Like Find, this takes the box text, so the marker is stored as its exact text,
			// including the surrounding spaces.
			MyHeater.DefaultIfNoMatch = m_DefaultIfNoMatch.Text;
			// List and file exclude each other; a list, when given, wins.
			MyHeater.ReplaceFile = m_ReplaceFile.Text;
			MyHeater.ReplaceList = m_ReplaceList.Text;
			MyHeater.CodePage = (int)m_CodePage.Value;
			MyHeater.Delimiter = m_Delimiter.Text;
			MyHeater.ColumnFind = (int)m_ColumnFind.Value;
			MyHeater.ColumnReplace = (int)m_ColumnReplace.Value;
			MyHeater.CancelListProcessingAfterFirstMatch = m_CancelListProcessingAfterFirstMatch.Checked;
			// The leading entry is a string, so the as-cast yields null, and the heater then gets
			// Guid.Empty and an empty name.
			InMemoryTable table = m_InMemoryTable.SelectedItem as InMemoryTable;
			MyHeater.InMemoryTableID = (table == null) ? Guid.Empty : table.ID;
			MyHeater.InMemoryTableName = (table == null) ? string.Empty : table.Name;
			MyHeater.InMemorySearchField = m_InMemorySearchField.Text;
			MyHeater.InMemoryReplaceField = m_InMemoryReplaceField.Text;
		}
	}
}

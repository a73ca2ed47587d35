/*
 * Builds one settings page of labelled rows for a text file adapter, then adds tabs for the column
 * preview, the field list, the data type formats and a grid of every adapter property. When the
 * form loads, FillSettings shows only the rows that fit the adapter's read or write mode, copies
 * the adapter's values into the rows and hands the adapter to the other pages. Those pages work on
 * the adapter directly, so the rows are written back each time the user leaves the settings tab
 * and read again on return. The preview's ruler and the read-fields button both add, resize or
 * remove fields in the adapter and then redraw the field list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of a text file: file, kind of delimitation, separators, encoding, line breaks,
	/// header and footer lines; the preview whose ruler cuts fixed widths; the fields; the data
	/// type formats. The dialog edits the adapter itself (ShowConfigurator keeps a copy for Cancel).
	/// </summary>
	public class TextFileAdapterConfig : BaseConfigurator
	{
		/// <summary>
		/// The delimiter box shows this word in place of a tab character; FillRows turns "\t" into
		/// it and ApplyRows turns it back.
		/// </summary>
		private const string Tab = "TAB";

		private FHSettingsPanel m_Panel;
		private TabControl m_Tabs;
		private TextBox m_Filename;
		private ComboBox m_Delimitation;
		private ComboBox m_Delimiter;
		private TextBox m_TextDelimiter;
		private CheckBox m_QuoteTextDelimiter;
		private CheckBox m_FirstLineFieldNames;
		private ComboBox m_CodePage;
		private ComboBox m_LineBreak;
		private TextBox m_NewLine;
		private NumericUpDown m_SkipFirstLines;
		private CheckBox m_SkipEmptyLines;
		private CheckBox m_AllowLineBreaksInColumns;
		private CheckBox m_AllowDynamicColumns;
		private CheckBox m_AppendToFile;
		private CheckBox m_SuppressColumnHeadings;
		private CheckBox m_WriteUTFwithoutBOM;
		private ComboBox m_LineBasedOption;
		private CheckBox m_LineBasedEachRowContainsFieldNames;
		private TextBox m_LineBasedFieldContentSeparator;
		private TextBox m_LineBasedStartTag;
		private TextBox m_LineBasedEndTag;
		private TextBox m_HeaderLines;
		private TextBox m_FooterLines;
		private FHTextFileAdapterCutter m_Cutter;
		private FHFormatControl m_Format;
		private FHPropertyGrid m_Properties;
		private Button m_ReadFields;
		private ListBox m_Fields;
		/// <summary>
		/// Index of the tab shown before the latest change. It starts at 0, the settings page, so
		/// the first switch away applies the rows.
		/// </summary>
		private int m_SelectedTab;

		public TextFileAdapterConfig()
		{
			this.Text = RM.GetString("TextFileAdapterConfig_1000");
			m_Panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
			m_Filename = ConfigPages.AddFile(m_Panel, RM.GetString("TextFileAdapterConfig_1001"), false);
			m_Delimitation = m_Panel.AddChoice(RM.GetString("TextFileAdapterConfig_1002"), Enum.GetNames(typeof(Delimitation)));
			// A plain ComboBox can be typed into, so any delimiter can be entered besides the four
			// offered.
			m_Delimiter = m_Panel.Add(RM.GetString("TextFileAdapterConfig_1003"), new ComboBox());
			m_Delimiter.Items.AddRange(new object[] { ";", ",", "|", Tab });
			m_TextDelimiter = m_Panel.AddText(RM.GetString("TextFileAdapterConfig_1004"));
			m_QuoteTextDelimiter = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1005"));
			m_FirstLineFieldNames = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1006"));
			m_CodePage = m_Panel.AddChoice(RM.GetString("TextFileAdapterConfig_1007"));
			// Each item reads as code page, a space, then the encoding name, for example "1252
			// windows-1252". FillRows finds an item by that leading number and ApplyRows parses it
			// back.
			foreach (EncodingInfo encoding in Encoding.GetEncodings())
			{
				m_CodePage.Items.Add(encoding.CodePage + " " + encoding.Name);
			}
			m_LineBreak = m_Panel.AddChoice(RM.GetString("TextFileAdapterConfig_1008"), Enum.GetNames(typeof(LineBreaks)));
			m_NewLine = m_Panel.AddText(RM.GetString("TextFileAdapterConfig_1009"));
			m_SkipFirstLines = m_Panel.AddNumber(RM.GetString("TextFileAdapterConfig_1010"), 0, int.MaxValue);
			m_SkipEmptyLines = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1011"));
			m_AllowLineBreaksInColumns = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1012"));
			m_AllowDynamicColumns = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1013"));
			m_AppendToFile = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1014"));
			m_SuppressColumnHeadings = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1015"));
			m_WriteUTFwithoutBOM = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1016"));
			m_LineBasedOption = m_Panel.AddChoice(RM.GetString("TextFileAdapterConfig_1017"), Enum.GetNames(typeof(LineBasedOption)));
			m_LineBasedEachRowContainsFieldNames = m_Panel.AddCheck(RM.GetString("TextFileAdapterConfig_1018"));
			m_LineBasedFieldContentSeparator = m_Panel.AddText(RM.GetString("TextFileAdapterConfig_1019"));
			m_LineBasedStartTag = m_Panel.AddText(RM.GetString("TextFileAdapterConfig_1020"));
			m_LineBasedEndTag = m_Panel.AddText(RM.GetString("TextFileAdapterConfig_1021"));
			m_HeaderLines = ConfigPages.AddLines(m_Panel, RM.GetString("TextFileAdapterConfig_1022"));
			m_FooterLines = ConfigPages.AddLines(m_Panel, RM.GetString("TextFileAdapterConfig_1023"));

			m_Tabs = ConfigPages.Tabs(this, m_Panel);
			m_Cutter = new FHTextFileAdapterCutter();
			// A ruler change pushes the new widths straight into the adapter's fields.
			m_Cutter.SizeOfColumnChanged += delegate { this.TakeColumnWidths(); };
			ConfigPages.AddPage(m_Tabs, RM.GetString("TextFileAdapterConfig_1024"), m_Cutter);
			m_ReadFields = ConfigPages.Button(RM.GetString("TextFileAdapterConfig_1025"), delegate { this.ReadFields(); });
			m_Fields = ConfigPages.AddFields(m_Tabs, null, null, m_ReadFields);
			m_Format = new FHFormatControl();
			ConfigPages.AddPage(m_Tabs, RM.GetString("TextFileAdapterConfig_1026"), m_Format);
			// Every setting of the adapter, also those without a row on the settings page.
			m_Properties = new FHPropertyGrid();
			ConfigPages.AddPage(m_Tabs, RM.GetString("TextFileAdapterConfig_1028"), m_Properties);
			m_Tabs.SelectedIndexChanged += new EventHandler(this.Tabs_SelectedIndexChanged);
		}

		private TextFileAdapter TextAdapter
		{
			get { return (TextFileAdapter)this.Adapter; }
		}

		private void FillSettings()
		{
			// Reading only: dynamic columns, empty lines. Writing only: append, headings, BOM.
			ConfigPages.ShowRow(m_Panel, m_AllowDynamicColumns, this.ReadMode);
			ConfigPages.ShowRow(m_Panel, m_SkipEmptyLines, this.ReadMode);
			ConfigPages.ShowRow(m_Panel, m_AppendToFile, this.WriteMode);
			ConfigPages.ShowRow(m_Panel, m_SuppressColumnHeadings, this.WriteMode);
			ConfigPages.ShowRow(m_Panel, m_WriteUTFwithoutBOM, this.WriteMode);
			m_ReadFields.Visible = this.ReadMode;
			FillRows();
			// The other pages get the live adapter, not a copy, so what they change needs no apply
			// step.
			m_Cutter.Adapter = this.TextAdapter;
			m_Format.DataTypeFormat = this.TextAdapter.DataTypeFormat;
			m_Properties.SelectedObject = this.Adapter;
			ConfigPages.FillFields(m_Fields, this.Adapter);
		}

		private void FillRows()
		{
			TextFileAdapter a = this.TextAdapter;
			m_Filename.Text = a.Filename;
			m_Delimitation.SelectedItem = a.Delimitation.ToString();
			// A tab delimiter is shown as the word TAB; any other text is shown as stored.
			m_Delimiter.Text = a.Delimiter == "\t" ? Tab : a.Delimiter;
			// The adapter keeps the quote characters as first, "abc", last (see TextDelimiter).
			string quote = a.TextDelimiter;
			// Only a five-character value is shortened. If both ends match, one character is
			// shown: with quote marks at both ends, a single quote mark appears. With different
			// ends both are kept, so square brackets around abc show as "[]". Any other length is
			// shown as stored.
			if (quote.Length == 5)
			{
				quote = quote[0] == quote[4] ? quote.Substring(0, 1) : quote.Substring(0, 1) + quote.Substring(4, 1);
			}
			m_TextDelimiter.Text = quote;
			m_QuoteTextDelimiter.Checked = a.QuoteTextDelimiter;
			m_FirstLineFieldNames.Checked = a.FirstLineFieldNames;
			// The trailing space keeps 437 from matching an item such as "4370 ...". The loop does
			// not stop at a match, so the last match wins. With no match, the previous selection
			// stays.
			string codePage = a.CodePage + " ";
			foreach (string item in m_CodePage.Items)
			{
				if (item.StartsWith(codePage))
				{
					m_CodePage.SelectedItem = item;
				}
			}
			m_LineBreak.SelectedItem = a.LineBreak.ToString();
			// The text row holds a line break only for the user-defined kind; for the other kinds
			// it is left empty.
			m_NewLine.Text = a.LineBreak == LineBreaks.UserDefinedChar ? a.NewLine : string.Empty;
			m_SkipFirstLines.Value = a.SkipFirstLines;
			m_SkipEmptyLines.Checked = a.SkipEmptyLines;
			m_AllowLineBreaksInColumns.Checked = a.AllowLineBreaksInColumns;
			m_AllowDynamicColumns.Checked = a.AllowDynamicColumns;
			m_AppendToFile.Checked = a.AppendToFile;
			m_SuppressColumnHeadings.Checked = a.SuppressColumnHeadings;
			m_WriteUTFwithoutBOM.Checked = a.WriteUTFwithoutBOM;
			m_LineBasedOption.SelectedItem = a.LineBasedOption.ToString();
			m_LineBasedEachRowContainsFieldNames.Checked = a.LineBasedEachRowContainsFieldNames;
			m_LineBasedFieldContentSeparator.Text = a.LineBasedFieldContentSeparator;
			m_LineBasedStartTag.Text = a.LineBasedStartTag;
			m_LineBasedEndTag.Text = a.LineBasedEndTag;
			// A null list of header lines is shown as an empty box.
			m_HeaderLines.Lines = a.m_HeaderLines == null ? new string[0] : a.m_HeaderLines.ToArray();
			m_FooterLines.Lines = a.m_FooterLines == null ? new string[0] : a.m_FooterLines.ToArray();
		}

		private void ApplySettings()
		{
			// Leaving the settings page has already applied them; the other pages edit the
			// adapter directly.
			if (m_Tabs.SelectedIndex == 0)
			{
				ApplyRows();
			}
			// Unlike the rows, the formats are taken from their control on every OK, whatever tab
			// is open.
			this.TextAdapter.DataTypeFormat = m_Format.DataTypeFormat;
		}

		private void ApplyRows()
		{
			TextFileAdapter a = this.TextAdapter;
			a.Filename = m_Filename.Text;
			// FillRows selected the adapter's current value, so this drop-down list has a name to
			// parse.
			a.Delimitation = (Delimitation)Enum.Parse(typeof(Delimitation), (string)m_Delimitation.SelectedItem);
			// The word TAB is stored as a real tab character; anything typed is stored as it
			// stands.
			a.Delimiter = m_Delimiter.Text == Tab ? "\t" : m_Delimiter.Text;
			a.TextDelimiter = m_TextDelimiter.Text;
			a.QuoteTextDelimiter = m_QuoteTextDelimiter.Checked;
			a.FirstLineFieldNames = m_FirstLineFieldNames.Checked;
			// With no item selected, for example because no item matched the adapter's code page
			// in FillRows, the adapter keeps its code page.
			if (m_CodePage.SelectedItem != null)
			{
				string codePage = (string)m_CodePage.SelectedItem;
				// Takes the number before the first space: "1252 windows-1252" gives 1252.
				a.CodePage = int.Parse(codePage.Substring(0, codePage.IndexOf(' ')));
			}
			a.LineBreak = (LineBreaks)Enum.Parse(typeof(LineBreaks), (string)m_LineBreak.SelectedItem);
			// For any other kind of line break, the adapter's NewLine keeps its old value.
			if (a.LineBreak == LineBreaks.UserDefinedChar)
			{
				a.NewLine = m_NewLine.Text;
			}
			a.SkipFirstLines = (int)m_SkipFirstLines.Value;
			a.SkipEmptyLines = m_SkipEmptyLines.Checked;
			a.AllowLineBreaksInColumns = m_AllowLineBreaksInColumns.Checked;
			a.AllowDynamicColumns = m_AllowDynamicColumns.Checked;
			a.AppendToFile = m_AppendToFile.Checked;
			a.SuppressColumnHeadings = m_SuppressColumnHeadings.Checked;
			a.WriteUTFwithoutBOM = m_WriteUTFwithoutBOM.Checked;
			a.LineBasedOption = (LineBasedOption)Enum.Parse(typeof(LineBasedOption), (string)m_LineBasedOption.SelectedItem);
			a.LineBasedEachRowContainsFieldNames = m_LineBasedEachRowContainsFieldNames.Checked;
			a.LineBasedFieldContentSeparator = m_LineBasedFieldContentSeparator.Text;
			a.LineBasedStartTag = m_LineBasedStartTag.Text;
			a.LineBasedEndTag = m_LineBasedEndTag.Text;
			a.m_HeaderLines = ConfigPages.Lines(m_HeaderLines);
			a.m_FooterLines = ConfigPages.Lines(m_FooterLines);
		}

		/// <summary>
		/// The preview and the fields read what the settings page holds, so leaving that page
		/// applies it and the preview is read again.
		/// </summary>
		private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Here m_SelectedTab still holds the tab that was just left.
			if (m_SelectedTab == 0)
			{
				ApplyRows();
			}
			m_SelectedTab = m_Tabs.SelectedIndex;
			// Coming back to the settings page reads the adapter again, so changes made in the
			// preview or in the property grid show in the rows.
			if (m_SelectedTab == 0)
			{
				FillRows();
			}
			else if (m_Tabs.SelectedTab.Contains(m_Cutter))
			{
				// The preview is read again with the settings just applied.
				m_Cutter.UpdateFromAdapter();
			}
			else if (m_Tabs.SelectedTab.Contains(m_Properties))
			{
				m_Properties.Refresh();
			}
		}

		/// <summary>
		/// The ruler of the preview changed the fixed widths: each column gives its width to the
		/// field at its place (fields hidden while reading have no column). Reading, a new column
		/// gets a new field and a removed one takes its field away.
		/// </summary>
		private void TakeColumnWidths()
		{
			// Only fields that own a column: in write mode that is every field, in read mode only
			// the visible ones, as the summary notes.
			List<Field> fields = new List<Field>();
			foreach (Field field in this.Adapter.Fields)
			{
				if (this.WriteMode || field.Visible)
				{
					fields.Add(field);
				}
			}
			// Column i sets the length of the i-th such field. When there are more columns than
			// fields, a default field is made for each extra column. Example: 3 columns and 2
			// visible fields gives one new field, which takes the third width.
			for (int i = 0; i < m_Cutter.Parts.Count; i++)
			{
				if (i >= fields.Count)
				{
					Field field = this.Adapter.CreateDefaultField();
					this.Adapter.Fields.Add(field);
					fields.Add(field);
				}
				((TextFileAdapterField)fields[i]).Length = m_Cutter.Parts[i].charcount;
			}
			// Reading, fields past the last column are removed, working from the end. Example: 2
			// columns and 4 fields removes fields[3], then fields[2]. Writing, such fields stay
			// with their old length.
			if (this.ReadMode)
			{
				for (int i = fields.Count - 1; i >= m_Cutter.Parts.Count; i--)
				{
					this.Adapter.Fields.Remove(fields[i]);
				}
			}
			// The field list is redrawn so that added or removed fields show.
			ConfigPages.FillFields(m_Fields, this.Adapter);
		}

		/// <summary>
		/// Adds a field for each column of the first line that has none yet; with field names in
		/// the first line the field takes the column's name. Fixed widths take the preview's columns.
		/// </summary>
		private void ReadFields()
		{
			TextFileAdapter a = this.TextAdapter;
			// Fixed widths have no separators to split on, so the preview's columns decide the
			// fields.
			if (a.Delimitation == Delimitation.FixLength)
			{
				TakeColumnWidths();
				return;
			}
			// A null result means no line could be read; the warning names the file and no field
			// is added.
			string[][] lines = a.GetFirstLines(1, true);
			if (lines == null)
			{
				MessageBox.Show(string.Format(RM.GetString("TextFileAdapterConfig_1027"), a.Filename), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			string[] columns = lines[0];
			// Starting at the current field count skips the columns that already have a field at
			// their place. Example: 2 fields and 5 columns adds fields for columns 2, 3 and 4
			// only.
			for (int i = a.Fields.Count; i < columns.Length; i++)
			{
				Field field = a.CreateDefaultField();
				// A null column counts as an empty name; surrounding spaces are trimmed.
				string name = columns[i] == null ? string.Empty : columns[i].Trim();
				// Quoted headings lose their quote characters, as in the dynamic column search.
				if (a.TextDelimiter.Length == 5 && name.Length >= 2 && name[0] == a.TextDelimiter[0] && name[name.Length - 1] == a.TextDelimiter[4])
				{
					name = name.Substring(1, name.Length - 2);
				}
				// With no field names in the first line, or an empty heading, the field keeps the
				// name that CreateDefaultField gave it.
				if (a.FirstLineFieldNames && name.Length > 0)
				{
					field.Name = name;
				}
				a.Fields.Add(field);
			}
			ConfigPages.FillFields(m_Fields, a);
		}
	}
}

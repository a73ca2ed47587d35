using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HAppend.
	/// </summary>
	public class frmAppend : BaseHeaterWindow
	{
		private TextBox m_Delimiter;
		private TextBox m_AddStringStart;
		private TextBox m_AddStringEnd;
		private CheckBox m_IgnoreEmptyFields;
		private CheckBox m_IgnoreAlreadyAddedValues;

		public frmAppend()
		{
			this.Text = RM.GetString("frmAppend_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Delimiter = panel.AddText(RM.GetString("frmAppend_1001"));
			m_AddStringStart = panel.AddText(RM.GetString("frmAppend_1002"));
			m_AddStringEnd = panel.AddText(RM.GetString("frmAppend_1003"));
			m_IgnoreEmptyFields = panel.AddCheck(RM.GetString("frmAppend_1004"));
			m_IgnoreAlreadyAddedValues = panel.AddCheck(RM.GetString("frmAppend_1005"));
		}

		private HAppend MyHeater
		{
			get { return (HAppend)m_Heater; }
		}

		private void FillValues()
		{
			m_Delimiter.Text = MyHeater.Delimiter;
			m_AddStringStart.Text = MyHeater.AddStringStart;
			m_AddStringEnd.Text = MyHeater.AddStringEnd;
			m_IgnoreEmptyFields.Checked = MyHeater.IgnoreEmptyFields;
			m_IgnoreAlreadyAddedValues.Checked = MyHeater.IgnoreAlreadyAddedValues;
		}

		private void ApplyValues()
		{
			MyHeater.Delimiter = m_Delimiter.Text;
			MyHeater.AddStringStart = m_AddStringStart.Text;
			MyHeater.AddStringEnd = m_AddStringEnd.Text;
			MyHeater.IgnoreEmptyFields = m_IgnoreEmptyFields.Checked;
			MyHeater.IgnoreAlreadyAddedValues = m_IgnoreAlreadyAddedValues.Checked;
		}
	}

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
			m_DefaultIfNoMatch.Items.Add(" -<INPUT VALUE>- ");
			m_ReplaceFile = panel.AddText(RM.GetString("frmReplace_1011"));
			m_CodePage = panel.AddNumber(RM.GetString("frmReplace_1012"), 0, 65535);
			m_Delimiter = panel.AddText(RM.GetString("frmReplace_1013"));
			m_ColumnFind = panel.AddNumber(RM.GetString("frmReplace_1014"), 1, 9999);
			m_ColumnReplace = panel.AddNumber(RM.GetString("frmReplace_1015"), 1, 9999);
			m_CancelListProcessingAfterFirstMatch = panel.AddCheck(RM.GetString("frmReplace_1016"));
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
			MyHeater.DefaultIfNoMatch = m_DefaultIfNoMatch.Text;
			// List and file exclude each other; a list, when given, wins.
			MyHeater.ReplaceFile = m_ReplaceFile.Text;
			MyHeater.ReplaceList = m_ReplaceList.Text;
			MyHeater.CodePage = (int)m_CodePage.Value;
			MyHeater.Delimiter = m_Delimiter.Text;
			MyHeater.ColumnFind = (int)m_ColumnFind.Value;
			MyHeater.ColumnReplace = (int)m_ColumnReplace.Value;
			MyHeater.CancelListProcessingAfterFirstMatch = m_CancelListProcessingAfterFirstMatch.Checked;
			InMemoryTable table = m_InMemoryTable.SelectedItem as InMemoryTable;
			MyHeater.InMemoryTableID = (table == null) ? Guid.Empty : table.ID;
			MyHeater.InMemoryTableName = (table == null) ? string.Empty : table.Name;
			MyHeater.InMemorySearchField = m_InMemorySearchField.Text;
			MyHeater.InMemoryReplaceField = m_InMemoryReplaceField.Text;
		}
	}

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
			m_Trim.SelectedIndex = (int)((HTrim)m_Heater).Trim;
		}

		private void ApplyValues()
		{
			((HTrim)m_Heater).Trim = (HTrim.TrimType)m_Trim.SelectedIndex;
		}
	}

	/// <summary>
	/// Settings of HFormat: target data type, its format, alignment, fill character and length.
	/// </summary>
	public class frmFormat : BaseHeaterWindow
	{
		private ComboBox m_DataType;
		private ComboBox m_TextAlignment;
		private TextBox m_TextFill;
		private NumericUpDown m_Length;
		private FHFormatControl m_Format;

		public frmFormat()
		{
			this.Text = RM.GetString("frmFormat_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = DataType
			m_DataType = panel.AddChoice(RM.GetString("frmFormat_1001"), Enum.GetNames(typeof(DataType)));
			// Index = TextAlignment
			m_TextAlignment = panel.AddChoice(RM.GetString("frmFormat_1002"), RM.GetString("frmFormat_1003"), RM.GetString("frmFormat_1004"), RM.GetString("frmFormat_1005"));
			m_TextFill = panel.AddText(RM.GetString("frmFormat_1006"));
			m_Length = panel.AddNumber(RM.GetString("frmFormat_1007"), 0, 9999);
			m_Format = panel.AddFill(null, new FHFormatControl());
			this.ClientSize = new System.Drawing.Size(600, 520);
		}

		private HFormat MyHeater
		{
			get { return (HFormat)m_Heater; }
		}

		private void FillValues()
		{
			m_DataType.SelectedIndex = (int)MyHeater.DataType;
			m_TextAlignment.SelectedIndex = (int)MyHeater.TextAlignment;
			m_TextFill.Text = MyHeater.TextFill;
			m_Length.Value = MyHeater.Length;
			m_Format.DataTypeFormat = MyHeater.DataTypeFormat;
		}

		private void ApplyValues()
		{
			MyHeater.DataType = (DataType)m_DataType.SelectedIndex;
			MyHeater.TextAlignment = (TextAlignment)m_TextAlignment.SelectedIndex;
			MyHeater.TextFill = m_TextFill.Text;
			MyHeater.Length = (int)m_Length.Value;
			MyHeater.DataTypeFormat = m_Format.DataTypeFormat;
		}
	}

	/// <summary>
	/// Settings of HBase64: encode or decode, line breaks, code page of texts, raw byte output.
	/// </summary>
	public class frmBase64 : BaseHeaterWindow
	{
		private ComboBox m_Mode;
		private CheckBox m_IncludeLineBreaks;
		private NumericUpDown m_Codepage;
		private CheckBox m_RawOutput;

		public frmBase64()
		{
			this.Text = RM.GetString("frmBase64_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// 0 = encode, 1 = decode
			m_Mode = panel.AddChoice(RM.GetString("frmBase64_1001"), RM.GetString("frmBase64_1002"), RM.GetString("frmBase64_1003"));
			m_IncludeLineBreaks = panel.AddCheck(RM.GetString("frmBase64_1004"));
			m_Codepage = panel.AddNumber(RM.GetString("frmBase64_1005"), 0, 65535);
			m_RawOutput = panel.AddCheck(RM.GetString("frmBase64_1006"));
			this.ClientSize = new System.Drawing.Size(380, 170);
		}

		private HBase64 MyHeater
		{
			get { return (HBase64)m_Heater; }
		}

		private void FillValues()
		{
			m_Mode.SelectedIndex = MyHeater.Encode ? 0 : 1;
			m_IncludeLineBreaks.Checked = MyHeater.IncludeLineBreaks;
			m_Codepage.Value = MyHeater.Codepage;
			m_RawOutput.Checked = MyHeater.RawOutput;
		}

		private void ApplyValues()
		{
			MyHeater.Encode = (m_Mode.SelectedIndex == 0);
			MyHeater.IncludeLineBreaks = m_IncludeLineBreaks.Checked;
			MyHeater.Codepage = (int)m_Codepage.Value;
			MyHeater.RawOutput = m_RawOutput.Checked;
		}
	}

	/// <summary>
	/// Settings of HHash: hash function, upper case hex output, code page of texts.
	/// </summary>
	public class frmHash : BaseHeaterWindow
	{
		private ComboBox m_UseHashFunction;
		private CheckBox m_UpperCase;
		private NumericUpDown m_Codepage;

		public frmHash()
		{
			this.Text = RM.GetString("frmHash_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HHash.HashFunction
			m_UseHashFunction = panel.AddChoice(RM.GetString("frmHash_1001"), Enum.GetNames(typeof(HHash.HashFunction)));
			m_UpperCase = panel.AddCheck(RM.GetString("frmHash_1002"));
			m_Codepage = panel.AddNumber(RM.GetString("frmHash_1003"), 0, 65535);
			this.ClientSize = new System.Drawing.Size(380, 140);
		}

		private HHash MyHeater
		{
			get { return (HHash)m_Heater; }
		}

		private void FillValues()
		{
			m_UseHashFunction.SelectedIndex = (int)MyHeater.UseHashFunction;
			m_UpperCase.Checked = MyHeater.UpperCase;
			m_Codepage.Value = MyHeater.Codepage;
		}

		private void ApplyValues()
		{
			MyHeater.UseHashFunction = (HHash.HashFunction)m_UseHashFunction.SelectedIndex;
			MyHeater.UpperCase = m_UpperCase.Checked;
			MyHeater.Codepage = (int)m_Codepage.Value;
		}
	}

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
			m_Retrieve.SelectedIndex = (int)((HPath)m_Heater).Retrieve;
		}

		private void ApplyValues()
		{
			((HPath)m_Heater).Retrieve = (HPath.PathType)m_Retrieve.SelectedIndex;
		}
	}
}

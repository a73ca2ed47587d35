using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// The side (read or write) and one adapter of that side, as HSql, HLookup and HSystem keep
	/// them: two lists on a settings panel.
	/// </summary>
	internal class AdapterChoice
	{
		private ComboBox m_Side;
		private ComboBox m_Adapter;
		/// <summary>With the first entry standing for the main adapter (Guid.Empty).</summary>
		private bool m_WithMain;

		public AdapterChoice(FHSettingsPanel panel, bool withMain)
		{
			m_WithMain = withMain;
			// Index = DefinitionType
			m_Side = panel.AddChoice(RM.GetString("AdapterChoice_1000"), RM.GetString("AdapterChoice_1001"), RM.GetString("AdapterChoice_1002"));
			m_Adapter = panel.AddChoice(RM.GetString("AdapterChoice_1003"));
			m_Side.SelectedIndexChanged += delegate { FillAdapters(); };
		}

		private Adapters SideAdapters
		{
			get { return (m_Side.SelectedIndex == 1 ? Config.DefinitionWrite : Config.DefinitionRead).Adapters; }
		}

		private void FillAdapters()
		{
			m_Adapter.Items.Clear();
			if (m_WithMain)
			{
				m_Adapter.Items.Add(RM.GetString("AdapterChoice_1004"));
			}
			foreach (BaseAdapter adapter in SideAdapters)
			{
				m_Adapter.Items.Add(adapter.DisplayName);
			}
			if (m_Adapter.Items.Count > 0)
			{
				m_Adapter.SelectedIndex = 0;
			}
		}

		public void SetValue(DefinitionType side, Guid adapter)
		{
			m_Side.SelectedIndex = (int)side;
			FillAdapters();
			int index = SideAdapters.FindIndex(a => a.ID == adapter);
			if (index >= 0)
			{
				m_Adapter.SelectedIndex = index + (m_WithMain ? 1 : 0);
			}
		}

		public DefinitionType Side
		{
			get { return (DefinitionType)m_Side.SelectedIndex; }
		}

		public Guid Adapter
		{
			get
			{
				int index = m_Adapter.SelectedIndex - (m_WithMain ? 1 : 0);
				if (index < 0)
				{
					return Guid.Empty;
				}
				return SideAdapters[index].ID;
			}
		}
	}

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
			m_Debug.Checked = ((HClone)m_Heater).Debug;
			m_Identifier.Text = ((HClone)m_Heater).Identifier;
		}

		private void ApplyValues()
		{
			((HClone)m_Heater).Debug = m_Debug.Checked;
			((HClone)m_Heater).Identifier = m_Identifier.Text;
		}
	}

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
			m_OutputFormat.SelectedItem = MyHeater.OutputFormat;
			m_LowerCase.Checked = MyHeater.LowerCase;
			m_NewGuidPerEachRow.Checked = MyHeater.NewGuidPerEachRow;
		}

		private void ApplyValues()
		{
			MyHeater.OutputFormat = (string)m_OutputFormat.SelectedItem;
			MyHeater.LowerCase = m_LowerCase.Checked;
			MyHeater.NewGuidPerEachRow = m_NewGuidPerEachRow.Checked;
		}
	}

	/// <summary>
	/// Settings of HXValue: the fixed value, edited on one line or on several.
	/// </summary>
	public class frmXValue : BaseHeaterWindow
	{
		private CheckBox m_MultiLine;
		private TextBox m_XValue;

		public frmXValue()
		{
			this.Text = RM.GetString("frmXValue_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_MultiLine = panel.AddCheck(RM.GetString("frmXValue_1001"));
			m_XValue = panel.AddTextBlock(RM.GetString("frmXValue_1002"));
			m_MultiLine.CheckedChanged += delegate { m_XValue.Multiline = m_MultiLine.Checked; };
		}

		private void FillValues()
		{
			m_MultiLine.Checked = ((HXValue)m_Heater).MultiLine;
			m_XValue.Multiline = m_MultiLine.Checked;
			m_XValue.Text = ((HXValue)m_Heater).XValue;
		}

		private void ApplyValues()
		{
			((HXValue)m_Heater).MultiLine = m_MultiLine.Checked;
			((HXValue)m_Heater).XValue = m_XValue.Text;
		}
	}

	/// <summary>
	/// Settings of HTestData: the test data field, edited on a copy through FHTestData.
	/// </summary>
	public class frmTestData : BaseHeaterWindow
	{
		private FHTestData m_TestData;

		public frmTestData()
		{
			this.Text = RM.GetString("frmTestData_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_TestData = panel.AddFill(null, new FHTestData());
			this.ClientSize = new System.Drawing.Size(560, 420);
		}

		private void FillValues()
		{
			// FHTestData writes every edit into its field, so it edits a copy that OK takes over.
			TestDataAdapterField field = ((HTestData)m_Heater).TestDataField;
			XmlNode node = field.XML.CreateElement("TestData");
			field.SaveXML(node);
			TestDataAdapterField copy = new TestDataAdapterField(true);
			copy.XML = field.XML;
			copy.Adapter = field.Adapter;
			copy.LoadXML(node);
			m_TestData.CurrentField = copy;
		}

		private void ApplyValues()
		{
			((HTestData)m_Heater).TestDataField = m_TestData.CurrentField;
		}
	}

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
			m_CodePage = panel.AddNumber(RM.GetString("frmFile_1006"), 0, 65535);
			m_Override = panel.AddCheck(RM.GetString("frmFile_1007"));
			m_Append = panel.AddCheck(RM.GetString("frmFile_1008"));
			m_AddNewline = panel.AddCheck(RM.GetString("frmFile_1009"));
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
			m_ReturnType.SelectedItem = MyHeater.ReturnType;
		}

		private void ApplyValues()
		{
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
			MyHeater.ReturnType = (string)m_ReturnType.SelectedItem;
		}
	}

	/// <summary>
	/// Settings of HCmd: program, arguments ($1, $2 ... = inputs), when and how it runs, and the
	/// parameters that take its output.
	/// </summary>
	public class frmCmd : BaseHeaterWindow
	{
		private TextBox m_Execute;
		private TextBox m_Parameter;
		private CheckBox m_WaitForExit;
		private ComboBox m_ExecuteWhen;
		private CheckBox m_TestModeExecution;
		private CheckBox m_UseShellExecute;
		private CheckBox m_CreateNoWindow;
		private ComboBox m_ParaStandardOutput;
		private ComboBox m_ParaErrorOutput;

		public frmCmd()
		{
			this.Text = RM.GetString("frmCmd_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Execute = panel.AddText(RM.GetString("frmCmd_1001"));
			m_Parameter = panel.AddText(RM.GetString("frmCmd_1002"));
			m_WaitForExit = panel.AddCheck(RM.GetString("frmCmd_1003"));
			m_ExecuteWhen = panel.AddParameter(RM.GetString("frmCmd_1004"));
			m_TestModeExecution = panel.AddCheck(RM.GetString("frmCmd_1005"));
			m_UseShellExecute = panel.AddCheck(RM.GetString("frmCmd_1006"));
			m_CreateNoWindow = panel.AddCheck(RM.GetString("frmCmd_1007"));
			m_ParaStandardOutput = panel.AddParameter(RM.GetString("frmCmd_1008"));
			m_ParaErrorOutput = panel.AddParameter(RM.GetString("frmCmd_1009"));
			this.ClientSize = new System.Drawing.Size(440, 300);
		}

		private HCmd MyHeater
		{
			get { return (HCmd)m_Heater; }
		}

		private void FillValues()
		{
			m_Execute.Text = MyHeater.Execute;
			m_Parameter.Text = MyHeater.Parameter;
			m_WaitForExit.Checked = MyHeater.WaitForExit;
			m_ExecuteWhen.Text = MyHeater.ExecuteWhen;
			m_TestModeExecution.Checked = MyHeater.TestModeExecution;
			m_UseShellExecute.Checked = MyHeater.UseShellExecute;
			m_CreateNoWindow.Checked = MyHeater.CreateNoWindow;
			m_ParaStandardOutput.Text = MyHeater.ParaStandardOutput;
			m_ParaErrorOutput.Text = MyHeater.ParaErrorOutput;
		}

		private void ApplyValues()
		{
			MyHeater.Execute = m_Execute.Text;
			MyHeater.Parameter = m_Parameter.Text;
			MyHeater.WaitForExit = m_WaitForExit.Checked;
			MyHeater.ExecuteWhen = m_ExecuteWhen.Text;
			MyHeater.TestModeExecution = m_TestModeExecution.Checked;
			MyHeater.UseShellExecute = m_UseShellExecute.Checked;
			MyHeater.CreateNoWindow = m_CreateNoWindow.Checked;
			MyHeater.ParaStandardOutput = m_ParaStandardOutput.Text;
			MyHeater.ParaErrorOutput = m_ParaErrorOutput.Text;
		}
	}

	/// <summary>
	/// Settings of HSql: when it runs, on which adapter (or the in-memory tables), the SQL, and
	/// the return value with its default and parameter.
	/// </summary>
	public class frmSql : BaseHeaterWindow
	{
		private ComboBox m_RunAt;
		private CheckBox m_InMemoryTableExecute;
		private AdapterChoice m_Adapter;
		private CheckBox m_TestModeExecution;
		private CheckBox m_WithReturnValue;
		private CheckBox m_UseDefaultValue;
		private ComboBox m_DefaultValue;
		private ComboBox m_ParameterName;
		private TextBox m_SQL;

		public frmSql()
		{
			this.Text = RM.GetString("frmSql_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HeaterRunAt
			m_RunAt = panel.AddChoice(RM.GetString("frmSql_1001"), RM.GetString("frmSql_1002"), RM.GetString("frmSql_1003"), RM.GetString("frmSql_1004"), RM.GetString("frmSql_1005"));
			m_InMemoryTableExecute = panel.AddCheck(RM.GetString("frmSql_1006"));
			m_Adapter = new AdapterChoice(panel, true);
			m_TestModeExecution = panel.AddCheck(RM.GetString("frmSql_1007"));
			m_WithReturnValue = panel.AddCheck(RM.GetString("frmSql_1008"));
			m_UseDefaultValue = panel.AddCheck(RM.GetString("frmSql_1009"));
			m_DefaultValue = panel.Add(RM.GetString("frmSql_1010"), new ComboBox());
			m_DefaultValue.Items.Add(" -<DBNULL>- ");
			m_ParameterName = panel.AddParameter(RM.GetString("frmSql_1011"));
			m_SQL = panel.AddTextBlock(RM.GetString("frmSql_1012"));
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.ClientSize = new System.Drawing.Size(520, 520);
		}

		private HSql MyHeater
		{
			get { return (HSql)m_Heater; }
		}

		private void FillValues()
		{
			m_RunAt.SelectedIndex = (int)MyHeater.RunAt;
			m_InMemoryTableExecute.Checked = MyHeater.InMemoryTableExecute;
			m_Adapter.SetValue(MyHeater.Side, MyHeater.Adapter);
			m_TestModeExecution.Checked = MyHeater.TestModeExecution;
			m_WithReturnValue.Checked = MyHeater.WithReturnValue;
			// No default value (null) and an empty one are different settings.
			m_UseDefaultValue.Checked = (MyHeater.DefaultValue != null);
			m_DefaultValue.Text = MyHeater.DefaultValue;
			m_ParameterName.Text = MyHeater.ParameterName;
			m_SQL.Text = MyHeater.SQL;
		}

		private void ApplyValues()
		{
			// RunAt first: WithReturnValue decides the output by it.
			MyHeater.RunAt = (HeaterRunAt)m_RunAt.SelectedIndex;
			MyHeater.InMemoryTableExecute = m_InMemoryTableExecute.Checked;
			MyHeater.Side = m_Adapter.Side;
			MyHeater.Adapter = m_InMemoryTableExecute.Checked ? Guid.Empty : m_Adapter.Adapter;
			MyHeater.TestModeExecution = m_TestModeExecution.Checked;
			MyHeater.WithReturnValue = m_WithReturnValue.Checked;
			MyHeater.DefaultValue = m_UseDefaultValue.Checked ? m_DefaultValue.Text : null;
			MyHeater.ParameterName = m_ParameterName.Text;
			MyHeater.SQL = m_SQL.Text;
		}
	}

	/// <summary>
	/// Settings of HLookup: on which adapter (or the in-memory tables) which field of which table
	/// is looked up ($1, $2 ... in the condition = inputs), and the default value.
	/// </summary>
	public class frmLookup : BaseHeaterWindow
	{
		private CheckBox m_InMemoryTableExecute;
		private AdapterChoice m_Adapter;
		private TextBox m_Table;
		private TextBox m_Field;
		private TextBox m_Where;
		private TextBox m_OrderBy;
		private CheckBox m_UseDefaultValue;
		private ComboBox m_DefaultValue;

		public frmLookup()
		{
			this.Text = RM.GetString("frmLookup_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_InMemoryTableExecute = panel.AddCheck(RM.GetString("frmLookup_1001"));
			m_Adapter = new AdapterChoice(panel, true);
			m_Table = panel.AddText(RM.GetString("frmLookup_1002"));
			m_Field = panel.AddText(RM.GetString("frmLookup_1003"));
			m_Where = panel.AddText(RM.GetString("frmLookup_1004"));
			m_OrderBy = panel.AddText(RM.GetString("frmLookup_1005"));
			m_UseDefaultValue = panel.AddCheck(RM.GetString("frmLookup_1006"));
			m_DefaultValue = panel.Add(RM.GetString("frmLookup_1007"), new ComboBox());
			m_DefaultValue.Items.Add(" -<DBNULL>- ");
			this.ClientSize = new System.Drawing.Size(440, 290);
		}

		private HLookup MyHeater
		{
			get { return (HLookup)m_Heater; }
		}

		private void FillValues()
		{
			m_InMemoryTableExecute.Checked = MyHeater.InMemoryTableExecute;
			m_Adapter.SetValue(MyHeater.Side, MyHeater.Adapter);
			m_Table.Text = MyHeater.Table;
			m_Field.Text = MyHeater.Field;
			m_Where.Text = MyHeater.Where;
			m_OrderBy.Text = MyHeater.OrderBy;
			// No default value (null) and an empty one are different settings.
			m_UseDefaultValue.Checked = (MyHeater.DefaultValue != null);
			m_DefaultValue.Text = MyHeater.DefaultValue;
		}

		private void ApplyValues()
		{
			MyHeater.InMemoryTableExecute = m_InMemoryTableExecute.Checked;
			MyHeater.Side = m_Adapter.Side;
			MyHeater.Adapter = m_InMemoryTableExecute.Checked ? Guid.Empty : m_Adapter.Adapter;
			MyHeater.Table = m_Table.Text;
			MyHeater.Field = m_Field.Text;
			MyHeater.Where = m_Where.Text;
			MyHeater.OrderBy = m_OrderBy.Text;
			MyHeater.DefaultValue = m_UseDefaultValue.Checked ? m_DefaultValue.Text : null;
		}
	}
}

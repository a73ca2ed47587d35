using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HFilter: filter by a boolean input or filter duplicate rows.
	/// </summary>
	public class frmFilter : BaseHeaterWindow
	{
		private ComboBox m_FilterType;
		private CheckBox m_IgnoreCase;

		public frmFilter()
		{
			this.Text = RM.GetString("frmFilter_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HFilter.HFilterType
			m_FilterType = panel.AddChoice(RM.GetString("frmFilter_1001"), RM.GetString("frmFilter_1002"), RM.GetString("frmFilter_1003"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmFilter_1004"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			m_FilterType.SelectedIndex = (int)((HFilter)m_Heater).FilterType;
			m_IgnoreCase.Checked = ((HFilter)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HFilter)m_Heater).FilterType = (HFilter.HFilterType)m_FilterType.SelectedIndex;
			((HFilter)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}

	/// <summary>
	/// Settings of HSort: order and case handling of each sort input, in input order.
	/// </summary>
	public class frmSort : BaseHeaterWindow
	{
		private DataGridViewComboBoxColumn m_Sorting;
		private DataGridView m_SortOptions;

		public frmSort()
		{
			this.Text = RM.GetString("frmSort_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Sorting = new DataGridViewComboBoxColumn();
			m_Sorting.HeaderText = RM.GetString("frmSort_1002");
			// Index = HSort.SortOrder
			m_Sorting.Items.AddRange(RM.GetString("frmSort_1003"), RM.GetString("frmSort_1004"));
			DataGridViewCheckBoxColumn ignoreCase = new DataGridViewCheckBoxColumn();
			ignoreCase.HeaderText = RM.GetString("frmSort_1005");
			m_SortOptions = panel.AddGrid(RM.GetString("frmSort_1001"), m_Sorting, ignoreCase);
			this.ClientSize = new System.Drawing.Size(400, 260);
		}

		private HSort MyHeater
		{
			get { return (HSort)m_Heater; }
		}

		private void FillValues()
		{
			// One row for each input; options beyond the inputs are kept.
			int count = Math.Max(Config.Pipes.GetPipeCountIN(MyHeater.ID), MyHeater.SortOptions.Count);
			for (int i = 0; i < count; i++)
			{
				HSort.SortOption option = (i < MyHeater.SortOptions.Count) ? MyHeater.SortOptions[i] : new HSort.SortOption();
				m_SortOptions.Rows.Add(m_Sorting.Items[(int)option.Sorting], option.IgnoreCase);
			}
		}

		private void ApplyValues()
		{
			List<HSort.SortOption> options = new List<HSort.SortOption>();
			foreach (DataGridViewRow row in m_SortOptions.Rows)
			{
				if (!row.IsNewRow)
				{
					HSort.SortOrder sorting = (HSort.SortOrder)Math.Max(0, m_Sorting.Items.IndexOf(row.Cells[0].Value));
					options.Add(new HSort.SortOption(sorting, Convert.ToBoolean(row.Cells[1].Value)));
				}
			}
			MyHeater.SortOptions = options;
		}
	}

	/// <summary>
	/// Settings of HStop: rows to go on after the condition, stop of the step only, stop with an
	/// error message and exit code.
	/// </summary>
	public class frmStop : BaseHeaterWindow
	{
		private NumericUpDown m_StopAfterRows;
		private CheckBox m_StopCurrentStepOnly;
		private CheckBox m_StopWithError;
		private TextBox m_ErrorMessage;
		private CheckBox m_UseExitCode;
		private NumericUpDown m_ChangeExitCode;

		public frmStop()
		{
			this.Text = RM.GetString("frmStop_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_StopAfterRows = panel.AddNumber(RM.GetString("frmStop_1001"), 0, int.MaxValue);
			m_StopCurrentStepOnly = panel.AddCheck(RM.GetString("frmStop_1002"));
			m_StopWithError = panel.AddCheck(RM.GetString("frmStop_1003"));
			m_ErrorMessage = panel.AddText(RM.GetString("frmStop_1004"));
			m_UseExitCode = panel.AddCheck(RM.GetString("frmStop_1005"));
			m_ChangeExitCode = panel.AddNumber(RM.GetString("frmStop_1006"), int.MinValue + 1, int.MaxValue);
			this.ClientSize = new System.Drawing.Size(400, 220);
		}

		private HStop MyHeater
		{
			get { return (HStop)m_Heater; }
		}

		private void FillValues()
		{
			m_StopAfterRows.Value = MyHeater.StopAfterRows;
			m_StopCurrentStepOnly.Checked = MyHeater.StopCurrentStepOnly;
			m_StopWithError.Checked = MyHeater.StopWithError;
			m_ErrorMessage.Text = MyHeater.ErrorMessage;
			// Int32.MinValue means: no exit code.
			m_UseExitCode.Checked = (MyHeater.ChangeExitCode != int.MinValue);
			m_ChangeExitCode.Value = m_UseExitCode.Checked ? MyHeater.ChangeExitCode : 0;
		}

		private void ApplyValues()
		{
			MyHeater.StopAfterRows = (int)m_StopAfterRows.Value;
			MyHeater.StopCurrentStepOnly = m_StopCurrentStepOnly.Checked;
			MyHeater.StopWithError = m_StopWithError.Checked;
			MyHeater.ErrorMessage = m_ErrorMessage.Text;
			MyHeater.ChangeExitCode = m_UseExitCode.Checked ? (int)m_ChangeExitCode.Value : int.MinValue;
		}
	}

	/// <summary>
	/// Settings of HMessage: kind and text of the message written when the input is true.
	/// </summary>
	public class frmMessage : BaseHeaterWindow
	{
		private ComboBox m_MessageType;
		private TextBox m_Message;

		public frmMessage()
		{
			this.Text = RM.GetString("frmMessage_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = FHMessageType
			m_MessageType = panel.AddChoice(RM.GetString("frmMessage_1001"), RM.GetString("frmMessage_1002"), RM.GetString("frmMessage_1003"), RM.GetString("frmMessage_1004"), RM.GetString("frmMessage_1005"));
			m_Message = panel.AddTextBlock(RM.GetString("frmMessage_1006"));
		}

		private void FillValues()
		{
			m_MessageType.SelectedIndex = (int)((HMessage)m_Heater).MessageType;
			m_Message.Text = ((HMessage)m_Heater).Message;
		}

		private void ApplyValues()
		{
			((HMessage)m_Heater).MessageType = (FHMessageType)m_MessageType.SelectedIndex;
			((HMessage)m_Heater).Message = m_Message.Text;
		}
	}

	/// <summary>
	/// Settings of HIfThenElse: the conditions ("operator;compare"), their chaining and the
	/// compare options.
	/// </summary>
	public class frmIfThenElse : BaseHeaterWindow
	{
		private ComboBox m_Chaining;
		private CheckBox m_ChangeDataType;
		private ComboBox m_DataType;
		private CheckBox m_IgnoreCase;
		private CheckBox m_IgnoreWhitespace;
		private CheckBox m_NegateResult;
		private DataGridView m_Conditions;

		public frmIfThenElse()
		{
			this.Text = RM.GetString("frmIfThenElse_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Chaining = panel.AddChoice(RM.GetString("frmIfThenElse_1001"), "AND", "OR");
			m_ChangeDataType = panel.AddCheck(RM.GetString("frmIfThenElse_1002"));
			// Index = DataType
			m_DataType = panel.AddChoice(RM.GetString("frmIfThenElse_1003"), Enum.GetNames(typeof(DataType)));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmIfThenElse_1004"));
			m_IgnoreWhitespace = panel.AddCheck(RM.GetString("frmIfThenElse_1005"));
			m_NegateResult = panel.AddCheck(RM.GetString("frmIfThenElse_1006"));
			DataGridViewComboBoxColumn condition = new DataGridViewComboBoxColumn();
			condition.HeaderText = RM.GetString("frmIfThenElse_1008");
			// The operators that HIfThenElse tests
			condition.Items.AddRange("=", "!=", "<", ">", "<=", ">=", "**", "*=", "=*", "!*");
			m_Conditions = panel.AddGrid(RM.GetString("frmIfThenElse_1007"), condition, RM.GetString("frmIfThenElse_1009"));
			this.ClientSize = new System.Drawing.Size(440, 400);
		}

		private HIfThenElse MyHeater
		{
			get { return (HIfThenElse)m_Heater; }
		}

		private void FillValues()
		{
			m_Chaining.SelectedItem = MyHeater.Chaining;
			m_ChangeDataType.Checked = MyHeater.ChangeDataType;
			m_DataType.SelectedIndex = (int)MyHeater.DataType;
			m_IgnoreCase.Checked = MyHeater.IgnoreCase;
			m_IgnoreWhitespace.Checked = MyHeater.IgnoreWhitespace;
			m_NegateResult.Checked = MyHeater.NegateResult;
			foreach (string condition in MyHeater.Conditions)
			{
				int pos = condition.IndexOf(';');
				m_Conditions.Rows.Add(condition.Substring(0, pos), condition.Substring(pos + 1));
			}
		}

		private void ApplyValues()
		{
			MyHeater.Chaining = (string)m_Chaining.SelectedItem;
			MyHeater.ChangeDataType = m_ChangeDataType.Checked;
			MyHeater.DataType = (DataType)m_DataType.SelectedIndex;
			MyHeater.IgnoreCase = m_IgnoreCase.Checked;
			MyHeater.IgnoreWhitespace = m_IgnoreWhitespace.Checked;
			MyHeater.NegateResult = m_NegateResult.Checked;
			MyHeater.Conditions.Clear();
			foreach (DataGridViewRow row in m_Conditions.Rows)
			{
				if (!row.IsNewRow)
				{
					MyHeater.Conditions.Add(row.Cells[0].Value + ";" + row.Cells[1].Value);
				}
			}
		}
	}

	/// <summary>
	/// Settings of HParameter: get or set which definition parameter.
	/// </summary>
	public class frmParameter : BaseHeaterWindow
	{
		private ComboBox m_Action;
		private ComboBox m_ParameterName;

		public frmParameter()
		{
			this.Text = RM.GetString("frmParameter_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HParameter.ParameterAction
			m_Action = panel.AddChoice(RM.GetString("frmParameter_1001"), RM.GetString("frmParameter_1002"), RM.GetString("frmParameter_1003"), RM.GetString("frmParameter_1004"));
			m_ParameterName = panel.AddParameter(RM.GetString("frmParameter_1005"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			m_Action.SelectedIndex = (int)((HParameter)m_Heater).Action;
			m_ParameterName.Text = ((HParameter)m_Heater).ParameterName;
		}

		private void ApplyValues()
		{
			((HParameter)m_Heater).Action = (HParameter.ParameterAction)m_Action.SelectedIndex;
			((HParameter)m_Heater).ParameterName = m_ParameterName.Text;
		}
	}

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
			m_Adapter.SetValue(MyHeater.Side == "WRITE" ? DefinitionType.Write : DefinitionType.Read, MyHeater.Adapter);
			m_ExcelSheetName.Checked = MyHeater.ExcelSheetName;
		}

		private void ApplyValues()
		{
			MyHeater.RetrieveType = (HSystem.RetrieveTypes)m_RetrieveType.SelectedIndex;
			MyHeater.EnvironmentVariable = m_EnvironmentVariable.Text;
			MyHeater.Side = (m_Adapter.Side == DefinitionType.Write) ? "WRITE" : "READ";
			MyHeater.Adapter = m_Adapter.Adapter;
			MyHeater.ExcelSheetName = m_ExcelSheetName.Checked;
		}
	}

	/// <summary>
	/// Settings of HScript: language, referenced assemblies, imports and the script; the script
	/// can be compiled to check it.
	/// </summary>
	public class frmDotNetScript : BaseHeaterWindow
	{
		private ComboBox m_Compiler;
		private TextBox m_DLLs;
		private TextBox m_Imports;
		private TextBox m_Script;

		public frmDotNetScript()
		{
			this.Text = RM.GetString("frmDotNetScript_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Compiler = panel.AddChoice(RM.GetString("frmDotNetScript_1001"), "C#", "VB");
			m_DLLs = panel.AddTextBlock(RM.GetString("frmDotNetScript_1002"));
			m_Imports = panel.AddTextBlock(RM.GetString("frmDotNetScript_1003"));
			m_Script = panel.AddTextBlock(RM.GetString("frmDotNetScript_1004"));
			m_Script.AcceptsTab = true;
			Button check = new Button();
			check.Text = RM.GetString("frmDotNetScript_1005");
			check.AutoSize = true;
			check.Click += delegate { CheckScript(); };
			((Control)this.AcceptButton).Parent.Controls.Add(check);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.ClientSize = new System.Drawing.Size(640, 600);
			// DLLs and imports take a fifth of the height each, the script the rest.
			panel.RowStyles[2].Height = 20F;
			panel.RowStyles[4].Height = 20F;
		}

		private HScript MyHeater
		{
			get { return (HScript)m_Heater; }
		}

		private void FillValues()
		{
			m_Compiler.SelectedItem = MyHeater.Compiler;
			m_DLLs.Text = MyHeater.DLLs;
			m_Imports.Text = MyHeater.Imports;
			m_Script.Text = MyHeater.Script;
		}

		private void ApplyValues()
		{
			MyHeater.Compiler = (string)m_Compiler.SelectedItem;
			MyHeater.DLLs = m_DLLs.Text;
			MyHeater.Imports = m_Imports.Text;
			MyHeater.Script = m_Script.Text;
		}

		/// <summary>
		/// Takes the texts over and compiles them; on an error its message is shown and the caret
		/// goes to the row it names.
		/// </summary>
		private void CheckScript()
		{
			ApplyValues();
			string message = RM.GetString("frmDotNetScript_1006");
			try
			{
				if (!MyHeater.CheckSyntax())
				{
					message = MyHeater.InfoMessage;
				}
			}
			catch (Exception ex)
			{
				message = ex.Message;
			}
			int row = MyHeater.ErrorRow;
			if (row >= 1 && row <= m_Script.Lines.Length)
			{
				m_Script.Select(m_Script.GetFirstCharIndexFromLine(row - 1), m_Script.Lines[row - 1].Length);
				m_Script.Focus();
			}
			MessageBox.Show(this, message, this.Text);
		}
	}
}

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Settings of HGroupBy: group while the inputs change, or while they hold a text.
	/// </summary>
	public class frmGroupBy : BaseHeaterWindow
	{
		private TextBox m_GroupByInString;
		private CheckBox m_IgnoreCase;

		public frmGroupBy()
		{
			this.Text = RM.GetString("frmGroupBy_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_GroupByInString = panel.AddText(RM.GetString("frmGroupBy_1001"));
			m_IgnoreCase = panel.AddCheck(RM.GetString("frmGroupBy_1002"));
			this.ClientSize = new System.Drawing.Size(380, 120);
		}

		private void FillValues()
		{
			m_GroupByInString.Text = ((HGroupBy)m_Heater).GroupByInString;
			m_IgnoreCase.Checked = ((HGroupBy)m_Heater).IgnoreCase;
		}

		private void ApplyValues()
		{
			((HGroupBy)m_Heater).GroupByInString = m_GroupByInString.Text;
			((HGroupBy)m_Heater).IgnoreCase = m_IgnoreCase.Checked;
		}
	}
}

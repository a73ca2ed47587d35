/*
 * Edits an HSql heater: when it runs, whether it works on the in-memory tables or on an adapter
 * chosen through AdapterChoice, test-mode execution, the return value with an optional default,
 * the parameter name and the SQL text. FillValues copies the heater into the controls and
 * ApplyValues writes them back; both are handed to FHSettingsPanel.Attach. The form is sizable so
 * the SQL block can grow.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// The combo offers a fixed DBNULL entry but also takes free text, and whatever text it
			// holds is saved as DefaultValue.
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
			// The RunAt value is used directly as the list index, so the choice texts must stay in
			// HeaterRunAt order.
			m_RunAt.SelectedIndex = (int)MyHeater.RunAt;
			m_InMemoryTableExecute.Checked = MyHeater.InMemoryTableExecute;
			m_Adapter.SetValue(MyHeater.Side, MyHeater.Adapter);
			m_TestModeExecution.Checked = MyHeater.TestModeExecution;
			m_WithReturnValue.Checked = MyHeater.WithReturnValue;
			// No default value (null) and an empty one are different settings.
			m_UseDefaultValue.Checked = (MyHeater.DefaultValue != null);
			// With a null DefaultValue the text becomes empty, but the cleared check box keeps the
			// null setting when saved.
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
			// With in-memory execution the adapter is stored as Guid.Empty, whatever is selected,
			// while Side is still taken from the choice.
			MyHeater.Adapter = m_InMemoryTableExecute.Checked ? Guid.Empty : m_Adapter.Adapter;
			MyHeater.TestModeExecution = m_TestModeExecution.Checked;
			MyHeater.WithReturnValue = m_WithReturnValue.Checked;
			// Unchecked saves null, and checked saves the text even when it is empty, matching the
			// null test in FillValues.
			MyHeater.DefaultValue = m_UseDefaultValue.Checked ? m_DefaultValue.Text : null;
			MyHeater.ParameterName = m_ParameterName.Text;
			MyHeater.SQL = m_SQL.Text;
		}
	}
}

/*
 * Edits an HIfThenElse: the chaining of its conditions, an optional data type change, the compare
 * options and the list of conditions. The heater holds each condition as one string
 * "operator;compare", and the grid shows it as an operator cell and a compare cell. FillValues
 * splits the strings into grid rows and ApplyValues rebuilds the list from the rows, so both
 * methods must keep the same format.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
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
			// The grid gets the operator column built above plus a text column for the compare
			// value.
			m_Conditions = panel.AddGrid(RM.GetString("frmIfThenElse_1007"), condition, RM.GetString("frmIfThenElse_1009"));
			this.ClientSize = new System.Drawing.Size(440, 400);
		}

		private HIfThenElse MyHeater
		{
			get { return (HIfThenElse)m_Heater; }
		}

		private void FillValues()
		{
			// Chaining is matched as the text "AND" or "OR" and is written back as the selected
			// text.
			m_Chaining.SelectedItem = MyHeater.Chaining;
			m_ChangeDataType.Checked = MyHeater.ChangeDataType;
			m_DataType.SelectedIndex = (int)MyHeater.DataType;
			m_IgnoreCase.Checked = MyHeater.IgnoreCase;
			m_IgnoreWhitespace.Checked = MyHeater.IgnoreWhitespace;
			m_NegateResult.Checked = MyHeater.NegateResult;
			foreach (string condition in MyHeater.Conditions)
			{
				// The split happens at the first ';', so a compare value may contain ';' itself.
				// For example, "<=;5" gives the cells "<=" and "5". A condition without ';' makes
				// Substring throw.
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
			// The list is cleared first, so the grid replaces the conditions rather than adding to
			// them.
			MyHeater.Conditions.Clear();
			foreach (DataGridViewRow row in m_Conditions.Rows)
			{
				// The grid's empty new-entry row is skipped.
				if (!row.IsNewRow)
				{
					// An empty cell has a null Value, which concatenates as an empty string; the
					// operator "=" with no compare text becomes "=;".
					MyHeater.Conditions.Add(row.Cells[0].Value + ";" + row.Cells[1].Value);
				}
			}
		}
	}
}

/*
 * Edits an HRound: the rounding mode, decimals, commercial rounding, how many last digits the
 * rules compare, and a grid of user rules. Each rule is kept in the heater as one string with a
 * fixed layout; FillValues splits it into three grid cells and ApplyValues rebuilds it, so the two
 * methods must agree on the separators.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HRound: the way of rounding, decimals, commercial rounding and the user rules
	/// ("from - to = new value", optionally only on the last digits).
	/// </summary>
	public class frmRound : BaseHeaterWindow
	{
		private ComboBox m_RoundBy;
		private NumericUpDown m_Decimals;
		private CheckBox m_Commercial;
		private NumericUpDown m_CompareOnlyLastDigits;
		private DataGridView m_Rules;

		public frmRound()
		{
			this.Text = RM.GetString("frmRound_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HRound.RoundByOptions
			m_RoundBy = panel.AddChoice(RM.GetString("frmRound_1001"), RM.GetString("frmRound_1002"), RM.GetString("frmRound_1003"), RM.GetString("frmRound_1004"), RM.GetString("frmRound_1005"));
			m_Decimals = panel.AddNumber(RM.GetString("frmRound_1006"), 0, 28);
			m_Commercial = panel.AddCheck(RM.GetString("frmRound_1007"));
			m_CompareOnlyLastDigits = panel.AddNumber(RM.GetString("frmRound_1008"), 0, 18);
			m_Rules = panel.AddGrid(RM.GetString("frmRound_1009"), RM.GetString("frmRound_1010"), RM.GetString("frmRound_1011"), RM.GetString("frmRound_1012"));
			this.ClientSize = new System.Drawing.Size(420, 420);
		}

		private HRound MyHeater
		{
			get { return (HRound)m_Heater; }
		}

		private void FillValues()
		{
			m_RoundBy.SelectedIndex = (int)MyHeater.RoundBy;
			m_Decimals.Value = MyHeater.Decimals;
			m_Commercial.Checked = MyHeater.Commercial;
			// Negative stored values are shown as 0, because the control's minimum is 0; for
			// example, -1 appears as 0, and ApplyValues then stores 0.
			m_CompareOnlyLastDigits.Value = Math.Max(0, MyHeater.CompareOnlyLastDigits);
			// A rule reads "   <from>  -  <to> = <new>", split as HRound.RoundUsingUserRules does.
			foreach (string rule in MyHeater.Rules)
			{
				// For "   10  -  20 = 15": minusIndex is 5, rest is "20 = 15", and equalIndex is
				// 2, which gives the cells "10", "20" and "15".
				int minusIndex = rule.IndexOf("  -  ");
				string rest = rule.Substring(minusIndex + 5);
				int equalIndex = rest.IndexOf(" = ");
				// The first 3 characters are the leading spaces. Only the from-value is trimmed,
				// so any spaces inside the to-value and the new value are kept.
				m_Rules.Rows.Add(rule.Substring(3, minusIndex - 3).Trim(), rest.Substring(0, equalIndex), rest.Substring(equalIndex + 3));
			}
		}

		private void ApplyValues()
		{
			MyHeater.RoundBy = (HRound.RoundByOptions)m_RoundBy.SelectedIndex;
			MyHeater.Decimals = (int)m_Decimals.Value;
			MyHeater.Commercial = m_Commercial.Checked;
			MyHeater.CompareOnlyLastDigits = (int)m_CompareOnlyLastDigits.Value;
			// The list is cleared first, so the grid replaces the rules rather than adding to
			// them.
			MyHeater.Rules.Clear();
			foreach (DataGridViewRow row in m_Rules.Rows)
			{
				if (!row.IsNewRow)
				{
					// The rule is rebuilt with three leading spaces and the separators that the
					// parsing in FillValues expects; an empty cell contributes an empty string.
					MyHeater.Rules.Add("   " + row.Cells[0].Value + "  -  " + row.Cells[1].Value + " = " + row.Cells[2].Value);
				}
			}
		}
	}
}

using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Operand of the arithmetic heaters (BaseArithmeticOperation); the caller sets the title.
	/// </summary>
	public class frmNumberInput : BaseHeaterWindow
	{
		private TextBox m_Operand;

		public frmNumberInput()
		{
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Operand = panel.AddText(RM.GetString("frmNumberInput_1001"));
			this.ClientSize = new System.Drawing.Size(360, 100);
		}

		private void FillValues()
		{
			m_Operand.Text = ((BaseArithmeticOperation)m_Heater).Operand;
		}

		private void ApplyValues()
		{
			((BaseArithmeticOperation)m_Heater).Operand = m_Operand.Text;
		}
	}

	/// <summary>
	/// Settings of HAddition: operand, sum over all rows, sum per equal first input value.
	/// </summary>
	public class frmAddition : BaseHeaterWindow
	{
		private TextBox m_Operand;
		private CheckBox m_Overall;
		private CheckBox m_EqualFirstInputValue;

		public frmAddition()
		{
			this.Text = RM.GetString("frmAddition_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Operand = panel.AddText(RM.GetString("frmAddition_1001"));
			m_Overall = panel.AddCheck(RM.GetString("frmAddition_1002"));
			m_EqualFirstInputValue = panel.AddCheck(RM.GetString("frmAddition_1003"));
			this.ClientSize = new System.Drawing.Size(380, 140);
		}

		private HAddition MyHeater
		{
			get { return (HAddition)m_Heater; }
		}

		private void FillValues()
		{
			m_Operand.Text = MyHeater.Operand;
			m_Overall.Checked = MyHeater.Overall;
			m_EqualFirstInputValue.Checked = MyHeater.EqualFirstInputValue;
		}

		private void ApplyValues()
		{
			MyHeater.Operand = m_Operand.Text;
			MyHeater.Overall = m_Overall.Checked;
			MyHeater.EqualFirstInputValue = m_EqualFirstInputValue.Checked;
		}
	}

	/// <summary>
	/// Settings of HModulo: divisor (text, may hold parameters) and decimal output.
	/// </summary>
	public class frmModulo : BaseHeaterWindow
	{
		private TextBox m_Modulo;
		private CheckBox m_WithDecimals;

		public frmModulo()
		{
			this.Text = RM.GetString("frmModulo_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Modulo = panel.AddText(RM.GetString("frmModulo_1001"));
			m_WithDecimals = panel.AddCheck(RM.GetString("frmModulo_1002"));
			this.ClientSize = new System.Drawing.Size(360, 120);
		}

		private void FillValues()
		{
			m_Modulo.Text = ((HModulo)m_Heater).Modulo;
			m_WithDecimals.Checked = ((HModulo)m_Heater).WithDecimals;
		}

		private void ApplyValues()
		{
			((HModulo)m_Heater).Modulo = m_Modulo.Text;
			((HModulo)m_Heater).WithDecimals = m_WithDecimals.Checked;
		}
	}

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
			m_CompareOnlyLastDigits.Value = Math.Max(0, MyHeater.CompareOnlyLastDigits);
			// A rule reads "   <from>  -  <to> = <new>", split as HRound.RoundUsingUserRules does.
			foreach (string rule in MyHeater.Rules)
			{
				int minusIndex = rule.IndexOf("  -  ");
				string rest = rule.Substring(minusIndex + 5);
				int equalIndex = rest.IndexOf(" = ");
				m_Rules.Rows.Add(rule.Substring(3, minusIndex - 3).Trim(), rest.Substring(0, equalIndex), rest.Substring(equalIndex + 3));
			}
		}

		private void ApplyValues()
		{
			MyHeater.RoundBy = (HRound.RoundByOptions)m_RoundBy.SelectedIndex;
			MyHeater.Decimals = (int)m_Decimals.Value;
			MyHeater.Commercial = m_Commercial.Checked;
			MyHeater.CompareOnlyLastDigits = (int)m_CompareOnlyLastDigits.Value;
			MyHeater.Rules.Clear();
			foreach (DataGridViewRow row in m_Rules.Rows)
			{
				if (!row.IsNewRow)
				{
					MyHeater.Rules.Add("   " + row.Cells[0].Value + "  -  " + row.Cells[1].Value + " = " + row.Cells[2].Value);
				}
			}
		}
	}

	/// <summary>
	/// Settings of HMin and HMax: value per row, over all rows, or per key (first input).
	/// </summary>
	public class frmMinMax : BaseHeaterWindow
	{
		private ComboBox m_Mode;

		public frmMinMax()
		{
			this.Text = RM.GetString("frmMinMax_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// 0 = each row, 1 = Overall, 2 = EqualIncommingValues
			m_Mode = panel.AddChoice(RM.GetString("frmMinMax_1001"), RM.GetString("frmMinMax_1002"), RM.GetString("frmMinMax_1003"), RM.GetString("frmMinMax_1004"));
			this.ClientSize = new System.Drawing.Size(400, 100);
		}

		private void FillValues()
		{
			bool overall, equal;
			if (m_Heater is HMin)
			{
				overall = ((HMin)m_Heater).Overall;
				equal = ((HMin)m_Heater).EqualIncommingValues;
			}
			else
			{
				overall = ((HMax)m_Heater).Overall;
				equal = ((HMax)m_Heater).EqualIncommingValues;
			}
			m_Mode.SelectedIndex = overall ? 1 : (equal ? 2 : 0);
		}

		private void ApplyValues()
		{
			if (m_Heater is HMin)
			{
				((HMin)m_Heater).Overall = (m_Mode.SelectedIndex == 1);
				((HMin)m_Heater).EqualIncommingValues = (m_Mode.SelectedIndex == 2);
			}
			else
			{
				((HMax)m_Heater).Overall = (m_Mode.SelectedIndex == 1);
				((HMax)m_Heater).EqualIncommingValues = (m_Mode.SelectedIndex == 2);
			}
		}
	}

	/// <summary>
	/// Settings of HAutoID: counter values, and whether it counts every row, per equal input
	/// value or restarts on a group change.
	/// </summary>
	public class frmAutoID : BaseHeaterWindow
	{
		private TextBox m_StartValue;
		private TextBox m_Step;
		private TextBox m_ResetIfGreater;
		private TextBox m_CountEvery;
		private NumericUpDown m_Decimals;
		private CheckBox m_IgnoreFilteredRecords;
		private CheckBox m_ReverseCount;
		private ComboBox m_Mode;
		private TextBox m_CountOnlyThisValue;
		private CheckBox m_IncrementAfterCurrentRecord;
		private TextBox m_GroupChangeMarker;
		private CheckBox m_GroupChangeStartsWith;
		private CheckBox m_GroupChangeEndsWith;

		public frmAutoID()
		{
			this.Text = RM.GetString("frmAutoID_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_StartValue = panel.AddText(RM.GetString("frmAutoID_1001"));
			m_Step = panel.AddText(RM.GetString("frmAutoID_1002"));
			m_ResetIfGreater = panel.AddText(RM.GetString("frmAutoID_1003"));
			m_CountEvery = panel.AddText(RM.GetString("frmAutoID_1004"));
			m_Decimals = panel.AddNumber(RM.GetString("frmAutoID_1005"), 0, 28);
			m_IgnoreFilteredRecords = panel.AddCheck(RM.GetString("frmAutoID_1006"));
			m_ReverseCount = panel.AddCheck(RM.GetString("frmAutoID_1007"));
			// 0 = every row, 1 = EffectsOnSameInputValue, 2 = EffectsOnGroupChange
			m_Mode = panel.AddChoice(RM.GetString("frmAutoID_1008"), RM.GetString("frmAutoID_1009"), RM.GetString("frmAutoID_1010"), RM.GetString("frmAutoID_1011"));
			m_CountOnlyThisValue = panel.AddText(RM.GetString("frmAutoID_1012"));
			m_IncrementAfterCurrentRecord = panel.AddCheck(RM.GetString("frmAutoID_1013"));
			m_GroupChangeMarker = panel.AddText(RM.GetString("frmAutoID_1014"));
			m_GroupChangeStartsWith = panel.AddCheck(RM.GetString("frmAutoID_1015"));
			m_GroupChangeEndsWith = panel.AddCheck(RM.GetString("frmAutoID_1016"));
			this.ClientSize = new System.Drawing.Size(440, 420);
		}

		private HAutoID MyHeater
		{
			get { return (HAutoID)m_Heater; }
		}

		private void FillValues()
		{
			m_StartValue.Text = MyHeater.StartValue;
			// A reverse counting group-out counter reports a computed start value; it is written
			// back only when edited.
			m_StartValue.Tag = m_StartValue.Text;
			m_Step.Text = MyHeater.Step;
			m_ResetIfGreater.Text = MyHeater.ResetIfGreater;
			m_CountEvery.Text = MyHeater.CountEvery;
			m_Decimals.Value = MyHeater.Decimals;
			m_IgnoreFilteredRecords.Checked = MyHeater.IgnoreFilteredRecords;
			m_ReverseCount.Checked = MyHeater.ReverseCount;
			m_Mode.SelectedIndex = MyHeater.EffectsOnSameInputValue ? 1 : (MyHeater.EffectsOnGroupChange ? 2 : 0);
			m_CountOnlyThisValue.Text = MyHeater.EqualInputValue_CountOnlyThisValue;
			m_IncrementAfterCurrentRecord.Checked = MyHeater.EqualInputValue_IncrementAfterCurrentRecord;
			m_GroupChangeMarker.Text = MyHeater.GroupChangeMarker;
			m_GroupChangeStartsWith.Checked = MyHeater.GroupChangeStartsWith;
			m_GroupChangeEndsWith.Checked = MyHeater.GroupChangeEndsWith;
		}

		private void ApplyValues()
		{
			if (m_StartValue.Text != (string)m_StartValue.Tag)
			{
				MyHeater.StartValue = m_StartValue.Text;
			}
			MyHeater.Step = m_Step.Text;
			MyHeater.ResetIfGreater = m_ResetIfGreater.Text;
			MyHeater.CountEvery = m_CountEvery.Text;
			MyHeater.Decimals = (int)m_Decimals.Value;
			MyHeater.IgnoreFilteredRecords = m_IgnoreFilteredRecords.Checked;
			MyHeater.ReverseCount = m_ReverseCount.Checked;
			MyHeater.EffectsOnSameInputValue = (m_Mode.SelectedIndex == 1);
			MyHeater.EffectsOnGroupChange = (m_Mode.SelectedIndex == 2);
			if (m_Mode.SelectedIndex == 0)
			{
				// back to a plain counter without inputs
				MyHeater.SetFormDefaults();
			}
			MyHeater.EqualInputValue_CountOnlyThisValue = m_CountOnlyThisValue.Text;
			MyHeater.EqualInputValue_IncrementAfterCurrentRecord = m_IncrementAfterCurrentRecord.Checked;
			MyHeater.GroupChangeMarker = m_GroupChangeMarker.Text;
			MyHeater.GroupChangeStartsWith = m_GroupChangeStartsWith.Checked;
			MyHeater.GroupChangeEndsWith = m_GroupChangeEndsWith.Checked;
		}
	}
}

/*
 * Settings window of HAutoID. The constructor builds the panel in a fixed order: counter values,
 * decimals, two options, a three-way mode list, and the fields of the equal-value and group-change
 * modes. FillValues maps the heater's two mode flags onto one list index and remembers the shown
 * start value. ApplyValues turns the index back into the flags, resets the heater to its defaults
 * when the plain mode is chosen, and writes the start value only when it was edited.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// Limited to 0..28, so the (int) cast in ApplyValues cannot overflow.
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
			// If both flags are set, EffectsOnSameInputValue wins and index 1 is shown; with
			// neither set, index 0 is shown.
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
			// The two flags come from one index, so at most one of them is true after applying.
			MyHeater.EffectsOnSameInputValue = (m_Mode.SelectedIndex == 1);
			MyHeater.EffectsOnGroupChange = (m_Mode.SelectedIndex == 2);
			// SetFormDefaults runs before the remaining properties are written, so any of those
			// properties that it changes are then overwritten with the dialog's values.
			if (m_Mode.SelectedIndex == 0)
			{
				// back to a plain counter without inputs
				MyHeater.SetFormDefaults();
			}
			// These fields are written in every mode, even when the chosen mode does not use them.
			MyHeater.EqualInputValue_CountOnlyThisValue = m_CountOnlyThisValue.Text;
			MyHeater.EqualInputValue_IncrementAfterCurrentRecord = m_IncrementAfterCurrentRecord.Checked;
			MyHeater.GroupChangeMarker = m_GroupChangeMarker.Text;
			MyHeater.GroupChangeStartsWith = m_GroupChangeStartsWith.Checked;
			MyHeater.GroupChangeEndsWith = m_GroupChangeEndsWith.Checked;
		}
	}
}

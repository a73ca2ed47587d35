/*
 * Edits an HStop heater: the row count after which it stops, whether only the current step stops,
 * whether it stops with an error and with which message, and an optional exit code. FillValues and
 * ApplyValues copy values between the heater and the controls. The exit code has no null, so
 * int.MinValue in ChangeExitCode stands for no code, and the check box shows whether a code is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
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
			// The range starts at int.MinValue + 1, so the reserved no-code value can never be
			// entered as a real code.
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
			// With no code set, the box shows 0 instead of the reserved value, which lies outside
			// its range.
			m_ChangeExitCode.Value = m_UseExitCode.Checked ? MyHeater.ChangeExitCode : 0;
		}

		private void ApplyValues()
		{
			MyHeater.StopAfterRows = (int)m_StopAfterRows.Value;
			MyHeater.StopCurrentStepOnly = m_StopCurrentStepOnly.Checked;
			MyHeater.StopWithError = m_StopWithError.Checked;
			MyHeater.ErrorMessage = m_ErrorMessage.Text;
			// For example, a cleared check box with 5 in the number box saves int.MinValue, so the
			// 5 is gone when the form is next opened.
			MyHeater.ChangeExitCode = m_UseExitCode.Checked ? (int)m_ChangeExitCode.Value : int.MinValue;
		}
	}
}

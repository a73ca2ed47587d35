/*
 * Settings window of HCmd. It holds text boxes for the program and its arguments, check boxes for
 * how the process runs, and three parameter lists for the run condition and for the parameters
 * that take standard and error output. FillValues copies every heater property into its control,
 * and ApplyValues copies them all back in the same order.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// AddParameter returns a ComboBox, and it is read and written through Text, so a name
			// typed by hand is kept even when it is not one of the list entries.
			m_ExecuteWhen = panel.AddParameter(RM.GetString("frmCmd_1004"));
			m_TestModeExecution = panel.AddCheck(RM.GetString("frmCmd_1005"));
			m_UseShellExecute = panel.AddCheck(RM.GetString("frmCmd_1006"));
			m_CreateNoWindow = panel.AddCheck(RM.GetString("frmCmd_1007"));
			// Takes the name of the parameter that receives the program's standard output; the
			// next list does the same for its error output.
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
			// Text rather than SelectedItem is used, so the stored value is shown even if it does
			// not match a list entry.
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
			// All three parameter fields are stored as typed, so an empty text stores an empty
			// name.
			MyHeater.ExecuteWhen = m_ExecuteWhen.Text;
			MyHeater.TestModeExecution = m_TestModeExecution.Checked;
			MyHeater.UseShellExecute = m_UseShellExecute.Checked;
			MyHeater.CreateNoWindow = m_CreateNoWindow.Checked;
			MyHeater.ParaStandardOutput = m_ParaStandardOutput.Text;
			MyHeater.ParaErrorOutput = m_ParaErrorOutput.Text;
		}
	}
}

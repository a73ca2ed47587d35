/*
 * Settings window of HAddition. The constructor attaches a settings panel with FillValues and
 * ApplyValues and adds one text box and two check boxes. FillValues copies Operand, Overall and
 * EqualFirstInputValue from the heater into them, and ApplyValues copies them back unchanged.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// m_Heater comes from BaseHeaterWindow; the cast throws InvalidCastException if this
			// window is given a heater of another type.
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
}

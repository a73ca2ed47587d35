/*
 * Edits an HXValue heater's fixed value in a text block, together with whether it is edited on
 * several lines. While the form is open, the check box drives the text box's Multiline mode.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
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
			// The handler keeps the text box in step whenever the box is ticked or cleared,
			// whether by the user or by code.
			m_MultiLine.CheckedChanged += delegate { m_XValue.Multiline = m_MultiLine.Checked; };
		}

		private void FillValues()
		{
			m_MultiLine.Checked = ((HXValue)m_Heater).MultiLine;
			// Multiline is set here as well, because CheckedChanged does not fire when the stored
			// value equals the check box's current state.
			m_XValue.Multiline = m_MultiLine.Checked;
			m_XValue.Text = ((HXValue)m_Heater).XValue;
		}

		private void ApplyValues()
		{
			((HXValue)m_Heater).MultiLine = m_MultiLine.Checked;
			((HXValue)m_Heater).XValue = m_XValue.Text;
		}
	}
}

/*
 * Edits an HMessage's message kind and text, copying both between the controls and m_Heater cast
 * to HMessage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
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
			// The kind is the choice's position, so the four texts must stay in FHMessageType
			// order; a stored value above 3 makes this assignment throw.
			m_MessageType.SelectedIndex = (int)((HMessage)m_Heater).MessageType;
			m_Message.Text = ((HMessage)m_Heater).Message;
		}

		private void ApplyValues()
		{
			((HMessage)m_Heater).MessageType = (FHMessageType)m_MessageType.SelectedIndex;
			((HMessage)m_Heater).Message = m_Message.Text;
		}
	}
}

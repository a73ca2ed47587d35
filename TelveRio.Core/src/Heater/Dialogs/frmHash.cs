/*
 * Edits an HHash's hash function, hex case and code page, copying them between the controls and
 * MyHeater (m_Heater cast to HHash) in FillValues and ApplyValues.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HHash: hash function, upper case hex output, code page of texts.
	/// </summary>
	public class frmHash : BaseHeaterWindow
	{
		private ComboBox m_UseHashFunction;
		private CheckBox m_UpperCase;
		private NumericUpDown m_Codepage;

		public frmHash()
		{
			this.Text = RM.GetString("frmHash_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = HHash.HashFunction
			m_UseHashFunction = panel.AddChoice(RM.GetString("frmHash_1001"), Enum.GetNames(typeof(HHash.HashFunction)));
			m_UpperCase = panel.AddCheck(RM.GetString("frmHash_1002"));
			// A stored code page outside 0 to 65535 makes the Value assignment in FillValues
			// throw.
			m_Codepage = panel.AddNumber(RM.GetString("frmHash_1003"), 0, 65535);
			this.ClientSize = new System.Drawing.Size(380, 140);
		}

		private HHash MyHeater
		{
			get { return (HHash)m_Heater; }
		}

		private void FillValues()
		{
			// The names come from Enum.GetNames, ordered by value, so the index is the
			// HashFunction value only while the members are numbered 0, 1, 2 ... without gaps.
			m_UseHashFunction.SelectedIndex = (int)MyHeater.UseHashFunction;
			m_UpperCase.Checked = MyHeater.UpperCase;
			m_Codepage.Value = MyHeater.Codepage;
		}

		private void ApplyValues()
		{
			MyHeater.UseHashFunction = (HHash.HashFunction)m_UseHashFunction.SelectedIndex;
			MyHeater.UpperCase = m_UpperCase.Checked;
			MyHeater.Codepage = (int)m_Codepage.Value;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HScript: language, referenced assemblies, imports and the script; the script
	/// can be compiled to check it.
	/// </summary>
	public class frmDotNetScript : BaseHeaterWindow
	{
		private ComboBox m_Compiler;
		private TextBox m_DLLs;
		private TextBox m_Imports;
		private TextBox m_Script;

		public frmDotNetScript()
		{
			this.Text = RM.GetString("frmDotNetScript_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Compiler = panel.AddChoice(RM.GetString("frmDotNetScript_1001"), "C#", "VB");
			m_DLLs = panel.AddTextBlock(RM.GetString("frmDotNetScript_1002"));
			m_Imports = panel.AddTextBlock(RM.GetString("frmDotNetScript_1003"));
			m_Script = panel.AddTextBlock(RM.GetString("frmDotNetScript_1004"));
			m_Script.AcceptsTab = true;
			Button check = new Button();
			check.Text = RM.GetString("frmDotNetScript_1005");
			check.AutoSize = true;
			check.Click += delegate { CheckScript(); };
			((Control)this.AcceptButton).Parent.Controls.Add(check);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.ClientSize = new System.Drawing.Size(640, 600);
			// DLLs and imports take a fifth of the height each, the script the rest.
			panel.RowStyles[2].Height = 20F;
			panel.RowStyles[4].Height = 20F;
		}

		private HScript MyHeater
		{
			get { return (HScript)m_Heater; }
		}

		private void FillValues()
		{
			m_Compiler.SelectedItem = MyHeater.Compiler;
			m_DLLs.Text = MyHeater.DLLs;
			m_Imports.Text = MyHeater.Imports;
			m_Script.Text = MyHeater.Script;
		}

		private void ApplyValues()
		{
			MyHeater.Compiler = (string)m_Compiler.SelectedItem;
			MyHeater.DLLs = m_DLLs.Text;
			MyHeater.Imports = m_Imports.Text;
			MyHeater.Script = m_Script.Text;
		}

		/// <summary>
		/// Takes the texts over and compiles them; on an error its message is shown and the caret
		/// goes to the row it names.
		/// </summary>
		private void CheckScript()
		{
			ApplyValues();
			string message = RM.GetString("frmDotNetScript_1006");
			try
			{
				if (!MyHeater.CheckSyntax())
				{
					message = MyHeater.InfoMessage;
				}
			}
			catch (Exception ex)
			{
				message = ex.Message;
			}
			int row = MyHeater.ErrorRow;
			if (row >= 1 && row <= m_Script.Lines.Length)
			{
				m_Script.Select(m_Script.GetFirstCharIndexFromLine(row - 1), m_Script.Lines[row - 1].Length);
				m_Script.Focus();
			}
			MessageBox.Show(this, message, this.Text);
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Shown at a breakpoint (BaseHeater.DoWork): the heater's input and output values. OK goes
	/// on (after skipping this breakpoint as often as given, or stopping again at the next heater),
	/// Cancel stops the run.
	/// </summary>
	public class frmDebug : BaseHeaterWindow
	{
		private ListView m_Values;
		private NumericUpDown m_SkipBreakpointCount;

		public frmDebug()
		{
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Values = panel.AddFill(null, new ListView());
			m_Values.View = View.Details;
			m_Values.FullRowSelect = true;
			m_Values.Columns.Add(RM.GetString("frmDebug_1001"), 80);
			m_Values.Columns.Add(RM.GetString("frmDebug_1002"), 220);
			m_Values.Columns.Add(RM.GetString("frmDebug_1003"), 90);
			m_SkipBreakpointCount = panel.AddNumber(RM.GetString("frmDebug_1004"), 0, 100000);
			Button ok = (Button)this.AcceptButton;
			Button cancel = (Button)this.CancelButton;
			ok.Text = RM.GetString("frmDebug_1005");
			cancel.Text = RM.GetString("frmDebug_1006");
			ok.AutoSize = true;
			cancel.AutoSize = true;
			Button next = new Button();
			next.Name = "btnNext";
			next.Text = RM.GetString("frmDebug_1007");
			next.AutoSize = true;
			next.Click += delegate
			{
				// stop again at the next heater that works
				BaseHeater.BreakpointGlobal = true;
				ok.PerformClick();
			};
			ok.Parent.Controls.Add(next);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.ClientSize = new Size(440, 300);
		}

		private void FillValues()
		{
			this.Text = string.Format(RM.GetString("frmDebug_1000"), m_Heater.DisplayName);
			AddValues(m_Heater.InValues, RM.GetString("frmDebug_1008"));
			AddValues(m_Heater.OutValues, RM.GetString("frmDebug_1009"));
		}

		/// <summary>
		/// One row a value: its name ("In 1"), the value as text and its data type.
		/// </summary>
		private void AddValues(HeaterValues values, string name)
		{
			for (int i = 0; i < values.Count; i++)
			{
				object value = values[i].GetValue();
				ListViewItem item = new ListViewItem(string.Format(name, i + 1));
				item.SubItems.Add(value == null ? "null" : value.ToString());
				item.SubItems.Add(values[i].GetDataTypeRecursive().ToString());
				m_Values.Items.Add(item);
			}
		}

		private void ApplyValues()
		{
			m_Heater.SkipBreakpointCount = (int)m_SkipBreakpointCount.Value;
		}
	}
}

using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Orders the pipes that lead into a heater: the fitter resolves them, and so fills the heater's
	/// input values, in the order they hold in the step's pipes.
	/// </summary>
	public class ChangeHeaterInputOrder : BaseDialog
	{
		private BaseHeater m_Heater;
		private ListBox m_List;

		public ChangeHeaterInputOrder()
		{
			this.Text = RM.GetString("ChangeHeaterInputOrder_1000");
			this.StartPosition = FormStartPosition.Manual;
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, this.FillList, this.ApplyOrder);
			m_List = panel.Add(RM.GetString("ChangeHeaterInputOrder_1001"), new ListBox());
			m_List.Height = 150;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("ChangeHeaterInputOrder_1002"), delegate { this.MoveSelected(-1); }));
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("ChangeHeaterInputOrder_1003"), delegate { this.MoveSelected(1); }));
			panel.Add(string.Empty, buttons);
		}

		public BaseHeater Heater
		{
			get { return m_Heater; }
			set { m_Heater = value; }
		}

		private void FillList()
		{
			m_List.Items.Clear();
			Pipe[] pipes = m_Heater.FlowObject.Pipes.GetNearINPipes(m_Heater.ID);
			if (pipes == null)
			{
				return;
			}
			foreach (Pipe pipe in pipes)
			{
				m_List.Items.Add(new PipeItem(pipe, this.GetSourceName(pipe)));
			}
			if (m_List.Items.Count != 0)
			{
				m_List.SelectedIndex = 0;
			}
		}

		private string GetSourceName(Pipe pipe)
		{
			Flow flow = m_Heater.FlowObject;
			if (pipe.PipeType == PipeType.OutFieldInHeater)
			{
				Field field = flow.DefinitionRead.GetField(pipe.GuidOut);
				if (field != null)
				{
					return field.Name;
				}
			}
			else
			{
				BaseHeater heater = flow.Heaters[pipe.GuidOut];
				if (heater != null)
				{
					return heater.DisplayName;
				}
			}
			return pipe.GuidOut.ToString();
		}

		private void MoveSelected(int offset)
		{
			int index = m_List.SelectedIndex;
			int target = index + offset;
			if (index < 0 || target < 0 || target >= m_List.Items.Count)
			{
				return;
			}
			object item = m_List.Items[index];
			m_List.Items.RemoveAt(index);
			m_List.Items.Insert(target, item);
			m_List.SelectedIndex = target;
		}

		/// <summary>
		/// The heater's pipes are put at the end of the step's pipes in the chosen order; the order of
		/// all other pipes stays.
		/// </summary>
		private void ApplyOrder()
		{
			Pipes pipes = m_Heater.FlowObject.Pipes;
			foreach (PipeItem item in m_List.Items)
			{
				pipes.Remove(item.Pipe);
				pipes.Add(item.Pipe);
			}
		}

		private class PipeItem
		{
			public Pipe Pipe;
			private string m_Text;

			public PipeItem(Pipe pipe, string text)
			{
				this.Pipe = pipe;
				this.m_Text = text;
			}

			public override string ToString()
			{
				return m_Text;
			}
		}
	}
}

/*
 * Works on a copy of the flow's layers and a separate list of their names. Add, delete, move and
 * rename change only those two lists. When the form loads, FillLayers copies the layers in. On OK,
 * ApplyLayers writes each name onto its layer and replaces the flow's layers with the list in its
 * new order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Edits the layers of the flow: names, order, new and deleted layers. Nothing changes before
	/// OK; the design panel then moves the heaters and pipes of deleted layers to the first one.
	/// </summary>
	public class frmLayerConfig : BaseDialog
	{
		private ListBox m_List;
		private TextBox m_Name;
		private Button m_Delete;
		/// <summary>
		/// Index for index with m_Names; every edit changes both lists together, so a layer and its
		/// name stay at the same place.
		/// </summary>
		private List<Layer> m_Layers = new List<Layer>();
		private List<string> m_Names = new List<string>();
		/// <summary>
		/// Set while code itself changes the list or the name box, so that the event handlers
		/// ignore those changes and do not feed them back.
		/// </summary>
		private bool m_Filling;

		public Flow Flow { get; set; }

		public frmLayerConfig()
		{
			this.Text = RM.GetString("frmLayerConfig_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillLayers, ApplyLayers);
			m_List = panel.Add(RM.GetString("frmLayerConfig_1001"), new ListBox());
			m_List.IntegralHeight = false;
			m_List.Height = 150;
			m_List.SelectedIndexChanged += delegate { this.ShowSelected(); };
			m_Name = panel.AddText(RM.GetString("frmLayerConfig_1002"));
			m_Name.TextChanged += delegate { this.Rename(); };
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("frmLayerConfig_1003"), delegate { this.AddLayer(); }));
			m_Delete = ConfigPages.Button(RM.GetString("frmLayerConfig_1004"), delegate { this.DeleteLayer(); });
			buttons.Controls.Add(m_Delete);
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("frmLayerConfig_1005"), delegate { this.MoveLayer(-1); }));
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("frmLayerConfig_1006"), delegate { this.MoveLayer(1); }));
			panel.Add(string.Empty, buttons);
			this.ClientSize = new System.Drawing.Size(420, 300);
		}

		private void FillLayers()
		{
			foreach (Layer layer in this.Flow.Layers)
			{
				m_Layers.Add(layer);
				m_Names.Add(layer.Name);
			}
			// The first layer starts selected.
			FillList(0);
		}

		private void FillList(int selected)
		{
			m_Filling = true;
			m_List.Items.Clear();
			m_List.Items.AddRange(m_Names.ToArray());
			m_Filling = false;
			// m_Filling is cleared first so that ShowSelected runs and shows the name. The index
			// is clamped to the last item: deleting the last of 3 layers (i = 2) leaves 2 and
			// selects index 1.
			m_List.SelectedIndex = Math.Min(selected, m_Names.Count - 1);
			// One layer always stays.
			m_Delete.Enabled = m_Names.Count > 1;
		}

		private void ShowSelected()
		{
			if (m_Filling || m_List.SelectedIndex < 0)
			{
				return;
			}
			m_Filling = true;
			m_Name.Text = m_Names[m_List.SelectedIndex];
			m_Filling = false;
		}

		private void Rename()
		{
			int i = m_List.SelectedIndex;
			if (m_Filling || i < 0)
			{
				return;
			}
			// The name changes only in the list of names; the Layer object gets it in ApplyLayers.
			m_Names[i] = m_Name.Text;
			m_Filling = true;
			// Replacing the list item raises list events; the guard keeps them from writing into
			// the text box while the user types.
			m_List.Items[i] = m_Name.Text;
			m_Filling = false;
		}

		private void AddLayer()
		{
			// Named like the layers that the design page makes.
			Layer layer = new Layer();
			layer.ID = Guid.NewGuid();
			// The number is one more than the current count: with 2 layers the new one is "New
			// Layer 3".
			layer.Name = "New Layer " + (m_Layers.Count + 1).ToString();
			m_Layers.Add(layer);
			m_Names.Add(layer.Name);
			FillList(m_Layers.Count - 1);
		}

		private void DeleteLayer()
		{
			int i = m_List.SelectedIndex;
			// The last remaining layer cannot be deleted. A deleted layer only drops out of these
			// lists; the flow keeps it until OK.
			if (i < 0 || m_Layers.Count < 2)
			{
				return;
			}
			m_Layers.RemoveAt(i);
			m_Names.RemoveAt(i);
			FillList(i);
		}

		private void MoveLayer(int step)
		{
			int i = m_List.SelectedIndex;
			int j = i + step;
			if (i < 0 || j < 0 || j >= m_Layers.Count)
			{
				return;
			}
			// Moving index 1 up (step -1) takes the layer out and puts it back at index 0, and
			// does the same to its name.
			Layer layer = m_Layers[i];
			string name = m_Names[i];
			m_Layers.RemoveAt(i);
			m_Names.RemoveAt(i);
			m_Layers.Insert(j, layer);
			m_Names.Insert(j, name);
			FillList(j);
		}

		private void ApplyLayers()
		{
			// Deleted layers are simply not added back; new ones join the flow only here.
			this.Flow.Layers.Clear();
			for (int i = 0; i < m_Layers.Count; i++)
			{
				m_Layers[i].Name = m_Names[i];
				this.Flow.Layers.Add(m_Layers[i]);
			}
		}
	}
}

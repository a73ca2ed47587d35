using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// The side (read or write) and one adapter of that side, as HSql, HLookup and HSystem keep
	/// them: two lists on a settings panel.
	/// </summary>
	internal class AdapterChoice
	{
		private ComboBox m_Side;
		private ComboBox m_Adapter;
		/// <summary>With the first entry standing for the main adapter (Guid.Empty).</summary>
		private bool m_WithMain;

		public AdapterChoice(FHSettingsPanel panel, bool withMain)
		{
			m_WithMain = withMain;
			// Index = DefinitionType
			m_Side = panel.AddChoice(RM.GetString("AdapterChoice_1000"), RM.GetString("AdapterChoice_1001"), RM.GetString("AdapterChoice_1002"));
			m_Adapter = panel.AddChoice(RM.GetString("AdapterChoice_1003"));
			m_Side.SelectedIndexChanged += delegate { FillAdapters(); };
		}

		private Adapters SideAdapters
		{
			get { return (m_Side.SelectedIndex == 1 ? Config.DefinitionWrite : Config.DefinitionRead).Adapters; }
		}

		private void FillAdapters()
		{
			m_Adapter.Items.Clear();
			if (m_WithMain)
			{
				m_Adapter.Items.Add(RM.GetString("AdapterChoice_1004"));
			}
			foreach (BaseAdapter adapter in SideAdapters)
			{
				m_Adapter.Items.Add(adapter.DisplayName);
			}
			if (m_Adapter.Items.Count > 0)
			{
				m_Adapter.SelectedIndex = 0;
			}
		}

		public void SetValue(DefinitionType side, Guid adapter)
		{
			m_Side.SelectedIndex = (int)side;
			FillAdapters();
			int index = SideAdapters.FindIndex(a => a.ID == adapter);
			if (index >= 0)
			{
				m_Adapter.SelectedIndex = index + (m_WithMain ? 1 : 0);
			}
		}

		public DefinitionType Side
		{
			get { return (DefinitionType)m_Side.SelectedIndex; }
		}

		public Guid Adapter
		{
			get
			{
				int index = m_Adapter.SelectedIndex - (m_WithMain ? 1 : 0);
				if (index < 0)
				{
					return Guid.Empty;
				}
				return SideAdapters[index].ID;
			}
		}
	}
}

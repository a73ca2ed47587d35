using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of the test data adapter: how many rows it makes, and for each field the kind of
	/// values (FHTestData edits the chosen field directly).
	/// </summary>
	public class TestDataAdapterConfig : BaseConfigurator
	{
		private NumericUpDown m_Cycles;
		private FHTestData m_TestData;
		private ListBox m_Fields;
		private bool m_TestDataLoaded;

		public TestDataAdapterConfig()
		{
			this.Text = RM.GetString("TestDataAdapterConfig_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
			m_Cycles = panel.AddNumber(RM.GetString("TestDataAdapterConfig_1001"), 0, int.MaxValue);
			TabControl tabs = ConfigPages.Tabs(this, panel);
			m_TestData = new FHTestData();
			// FHTestData fills its lists when it loads, which its page does when first shown;
			// the chosen field waits for that.
			m_TestData.Load += delegate { m_TestDataLoaded = true; this.ShowField(); };
			m_Fields = ConfigPages.AddFields(tabs, m_TestData, delegate { this.ShowField(); });
		}

		private void ShowField()
		{
			if (m_TestDataLoaded)
			{
				m_TestData.CurrentField = m_Fields.SelectedItem as TestDataAdapterField;
			}
		}

		private void FillSettings()
		{
			m_Cycles.Value = ((TestDataAdapter)this.Adapter).Cycles;
			ConfigPages.FillFields(m_Fields, this.Adapter);
		}

		private void ApplySettings()
		{
			((TestDataAdapter)this.Adapter).Cycles = (int)m_Cycles.Value;
		}
	}
}

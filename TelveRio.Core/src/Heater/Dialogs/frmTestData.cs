using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HTestData: the test data field, edited on a copy through FHTestData.
	/// </summary>
	public class frmTestData : BaseHeaterWindow
	{
		private FHTestData m_TestData;

		public frmTestData()
		{
			this.Text = RM.GetString("frmTestData_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_TestData = panel.AddFill(null, new FHTestData());
			this.ClientSize = new System.Drawing.Size(560, 420);
		}

		private void FillValues()
		{
			// FHTestData writes every edit into its field, so it edits a copy that OK takes over.
			TestDataAdapterField field = ((HTestData)m_Heater).TestDataField;
			XmlNode node = field.XML.CreateElement("TestData");
			field.SaveXML(node);
			TestDataAdapterField copy = new TestDataAdapterField(true);
			copy.XML = field.XML;
			copy.Adapter = field.Adapter;
			copy.LoadXML(node);
			m_TestData.CurrentField = copy;
		}

		private void ApplyValues()
		{
			((HTestData)m_Heater).TestDataField = m_TestData.CurrentField;
		}
	}
}

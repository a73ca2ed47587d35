using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Edits the list values of a test data field as text, one value a line (FHTestData joins and
	/// splits them with CRLF).
	/// </summary>
	public class TestDataAdapterListEdit : BaseDialog
	{
		private TextBox m_List;

		public TestDataAdapterListEdit()
		{
			this.Text = RM.GetString("TestDataAdapterListEdit_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, delegate { }, delegate { });
			m_List = panel.AddTextBlock(RM.GetString("TestDataAdapterListEdit_1001"));
		}

		public string List
		{
			get { return string.Join("\r\n", m_List.Lines); }
			set { m_List.Lines = value.Split(new string[] { "\r\n" }, StringSplitOptions.None); }
		}
	}
}

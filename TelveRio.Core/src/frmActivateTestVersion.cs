using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core
{
	/// <summary>
	/// Shown after the licence stopped a run at its row limit: tells the user about the limit of
	/// the test version. It changes nothing; the licence stays as it is.
	/// </summary>
	public class frmActivateTestVersion : BaseDialog
	{
		public frmActivateTestVersion()
		{
			this.Text = Config.AppName;
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, delegate { }, delegate { });
			Label text = new Label();
			text.Text = RM.GetString("frmActivateTestVersion_1000");
			text.AutoSize = true;
			text.MaximumSize = new System.Drawing.Size(380, 0);
			panel.Controls.Add(text, 0, 0);
			panel.SetColumnSpan(text, 2);
			this.ClientSize = new System.Drawing.Size(420, 160);
		}
	}
}

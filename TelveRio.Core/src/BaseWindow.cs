using System.Windows.Forms;

namespace TelveRio.Core
{
	/// <summary>
	/// Base of the program's windows: each names the help topic that its help button opens.
	/// </summary>
	public class BaseWindow : Form
	{
		protected virtual int HelpFile
		{
			get { return 1000; }
		}

		public BaseWindow()
		{
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
		}
	}
}

using System.Windows.Forms;

namespace TelveRio.Core
{
	/// <summary>
	/// Base of the program's modal dialogs.
	/// </summary>
	public class BaseDialog : BaseWindow
	{
		public BaseDialog()
		{
			this.MaximizeBox = false;
			this.MinimizeBox = false;
		}
	}
}

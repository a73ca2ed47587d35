/*
 * Reuses the search text and case panel of frmSearchString and sets only its own title.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HOccur.
	/// </summary>
	public class frmOccur : frmSearchString
	{
		public frmOccur()
		{
			this.Text = RM.GetString("frmOccur_1000");
		}
	}
}

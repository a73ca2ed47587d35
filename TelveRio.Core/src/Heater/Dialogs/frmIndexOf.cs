/*
 * Reuses the search text and case panel of frmSearchString, changing only the title.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HIndexOf.
	/// </summary>
	public class frmIndexOf : frmSearchString
	{
		public frmIndexOf()
		{
			this.Text = RM.GetString("frmIndexOf_1000");
		}
	}
}

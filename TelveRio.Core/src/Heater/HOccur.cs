using System;
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Outputs how often SearchText occurs in the input text, counting matches that do not
	/// overlap. Missing input or an empty search text gives 0.
	/// </summary>
	public class HOccur : BaseSearchStringHeater
	{
		public HOccur()
		{
			m_DisplayName = "Occur";
			m_Image = LoadBitmapResource("Occur.bmp");
		}

		public override int HelpFile
		{
			get { return 1080; }
		}

		public override void DoWork(Pipe pipe)
		{
			int count = 0;
			string text = GetInText();
			string search = ReplaceParameter(SearchText);
			if (text != null && search.Length != 0)
			{
				int i = 0;
				while ((i = text.IndexOf(search, i, Comparison)) >= 0)
				{
					count++;
					i += search.Length;
				}
			}
			OutValues[pipe].Value = count;
			base.DoWork(pipe);
		}

		public override DialogResult ShowProperties()
		{
			frmOccur frm = new frmOccur();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			return frm.ShowDialog();
		}
	}
}

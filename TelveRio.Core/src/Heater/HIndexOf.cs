using System;
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Outputs the 1-based position of the first SearchText in the input text, the same counting
	/// as the SubString start; 0 when it is not found or there is no input.
	/// </summary>
	public class HIndexOf : BaseSearchStringHeater
	{
		public HIndexOf()
		{
			m_DisplayName = "IndexOf";
			m_Image = LoadBitmapResource("IndexOf.bmp");
		}

		public override int HelpFile
		{
			get { return 1084; }
		}

		public override void DoWork(Pipe pipe)
		{
			int position = 0;
			string text = GetInText();
			string search = ReplaceParameter(SearchText);
			if (text != null && search.Length != 0)
			{
				position = text.IndexOf(search, Comparison) + 1;
			}
			OutValues[pipe].Value = position;
			base.DoWork(pipe);
		}

		public override DialogResult ShowProperties()
		{
			frmIndexOf frm = new frmIndexOf();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			return frm.ShowDialog();
		}
	}
}

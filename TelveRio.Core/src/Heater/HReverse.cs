/*
 * Outputs the string form of the first input after passing it through ReverseString. No input
 * raises a warning, and a null typed value leaves the output unset; the base work runs in every
 * case.
 */
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
	public class HReverse : BaseStringHeater
	{
		public HReverse()
		{
			this.m_DisplayName	= "Reverse";
			this.m_Image 		= LoadBitmapResource("Reverse.bmp");
			this.m_MultiIN		= false;
		}

		public override void DoWork(Pipe pipe)
		{
			if (this.InValues.Count == 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			object inValue = this.InValues[0].GetTypedValue();
			if (inValue != null)
			{
				string inString	= inValue.ToString();

				this.OutValues[pipe].Value = ReverseString(inString);
				base.DoWork(pipe);
			}
			else
			{
				// no input value
				base.DoWork(pipe);
			}
		}

		public override int HelpFile
		{
			get { return 1066; }
		}


	}
}

/*
 * Writes the upper-case text of its first input to the pipe's output, using the culture-sensitive
 * String.ToUpper. An empty or null input, or one with no typed value, assigns no output, and
 * base.DoWork runs on every path.
 */
using TelveRio.Core;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// To upper string heater
	/// </summary>
	public class HToUpper : BaseStringHeater
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HToUpper()
		{
			m_DisplayName = "ToUpper";
			m_Image = LoadBitmapResource("ToUpper.bmp");
		}

		/// <summary>
		/// HelpFile
		/// </summary>
		public override int HelpFile
		{
			get { return 1056; }
		}

		/// <summary>
		/// DoWork
		/// </summary>
		public override void DoWork(Pipe pipe)
		{
			if (uint.Equals(this.InValues.Count, 0))
			{
				RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			HeaterValue hv_In = InValues[0];
			// Both the IsEmpty flag and a null raw Value skip the conversion.
			if ((!hv_In.IsEmpty) && (hv_In.Value != null))
			{
				object valIn = hv_In.GetTypedValue();
				if (valIn != null)
				{
					string valueToUpper = valIn.ToString();
					base.OutValues[pipe].Value = valueToUpper.ToUpper();
					base.DoWork(pipe);
				}
				else
					base.DoWork(pipe);
			}
			else
				base.DoWork(pipe);
		}
	}
}

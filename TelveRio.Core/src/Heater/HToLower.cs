/*
 * Writes the lower-case text of its first input to the pipe's output, using the culture-sensitive
 * String.ToLower. An empty or null input, or one with no typed value, assigns no output, and
 * base.DoWork runs on every path.
 */
using TelveRio.Core;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// ToLower heater
	/// </summary>
	public class HToLower : BaseStringHeater
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HToLower()
			: base()
		{
			m_DisplayName = "ToLower";
			m_Image = LoadBitmapResource("ToLower.bmp");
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
					string valueToLower = valIn.ToString();
					OutValues[pipe].Value = valueToLower.ToLower();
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

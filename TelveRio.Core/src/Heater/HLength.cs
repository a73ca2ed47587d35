/*
 * Outputs the length of the first input as an Integer: the byte count for a byte array, otherwise
 * the character count of its string form. No input raises a warning, and a missing, null or empty
 * input gives 0.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Heater
{
	public class HLength : BaseStringHeater
	{
		public HLength()
		{
			this.m_DisplayName	= "Length";
			this.m_Image 		= LoadBitmapResource("Length.bmp");
			this.m_MultiIN		= false;
			this.m_DataTypeOUT	= DataType.Integer;
		}

		public override void DoWork(Pipe pipe)
		{
			int ErgValue = 0;

			if (this.InValues.Count == 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
			}
			else
			{
				HeaterValue hv = this.InValues[0];
				// hv.Value is checked before GetValue is called; a typed value of null also leaves
				// the result at 0.
				if (hv != null && hv.Value != null && ! hv.IsEmpty)
				{
					if (hv.GetValue() is Byte[])
					{
						ErgValue = ((Byte[])hv.GetValue()).Length;
					}
					else
					{
						object v = hv.GetTypedValue(DataType.String);
						if (v != null)
						{
							ErgValue = v.ToString().Length;
						}
					}
				}
			}
			this.OutValues[pipe].Value = ErgValue;
			base.DoWork(pipe);

		}

		public override int HelpFile
		{
			get{ return 1072;}
		}
	}
}
